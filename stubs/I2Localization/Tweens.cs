// Stand-in for the Tweens helper that its callers take from I2.Loc: moves or scales an object to a target
// over a time, as a coroutine on the given behaviour, on the engine's clock.
using System.Collections;
using UnityEngine;

namespace I2.Loc
{
    public static class Tweens
    {
        /// <summary>Scales the object from its current local scale to scale over duration seconds.</summary>
        public static Coroutine TweenScale(MonoBehaviour owner, GameObject target, float duration, Vector3 scale)
        {
            return owner.StartCoroutine(Scale(target.transform, duration, scale));
        }

        /// <summary>Slides the rect by offset from its current anchored position over duration seconds.</summary>
        public static Coroutine TweenPosition(MonoBehaviour owner, RectTransform target, float duration, Vector2 offset)
        {
            return owner.StartCoroutine(Move(target, duration, offset));
        }

        static IEnumerator Scale(Transform target, float duration, Vector3 scale)
        {
            Vector3 start = target.localScale;
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                target.localScale = Vector3.Lerp(start, scale, elapsed / duration);
                yield return null;
            }
            target.localScale = scale;
        }

        static IEnumerator Move(RectTransform target, float duration, Vector2 offset)
        {
            Vector2 start = target.anchoredPosition;
            Vector2 end = start + offset;
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                target.anchoredPosition = Vector2.Lerp(start, end, elapsed / duration);
                yield return null;
            }
            target.anchoredPosition = end;
        }
    }
}
