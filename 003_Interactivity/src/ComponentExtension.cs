/*
 * Extension helpers for Unity components. They defer a callback, tween a CanvasGroup alpha or a
 * Scrollbar value over time, fetch a RectTransform, simulate a button click and add a component
 * only when it is missing. The timed helpers run as coroutines on the MonoBehaviour passed in, so
 * they stop when that behaviour's GameObject is deactivated or destroyed. Coroutines cannot start
 * on an inactive object, so in that case the tween helpers set the final value at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class ComponentExtension
{
    public static Coroutine NextFrame(this MonoBehaviour monoBehavior, Action func)
    {
        return monoBehavior.StartCoroutine(WaitForFrame(func));
    }

    private static IEnumerator WaitForFrame(Action func)
    {
        // Resumes after the next physics (fixed-update) step and then calls func.
        yield return new WaitForFixedUpdate();
        func();
    }

    public static Coroutine In(this MonoBehaviour monoBehavior, float fDelta, Action func)
    {
        return monoBehavior.StartCoroutine(WaitForCall(fDelta, func));
    }

    private static IEnumerator WaitForCall(float fDelta, Action func)
    {
        // fDelta is in scaled seconds, so the call is delayed further when Time.timeScale is below
        // 1 and never fires while it is 0.
        yield return new WaitForSeconds(fDelta);
        func();
    }

    public static IEnumerator TweenAlpha(this CanvasGroup source, MonoBehaviour behavior, float alpha, float duration)
    {
        // Returns the running enumerator so a caller can pass it to StopCoroutine; when the object
        // is inactive the alpha is set at once and null is returned.
        if (behavior.gameObject.activeInHierarchy)
        {
            IEnumerator tween = DoTweenAlpha(source, alpha, duration);
            behavior.StartCoroutine(tween);
            return tween;
        }
        else
        {
            source.alpha = alpha;
        }

        return null;
    }

    private static IEnumerator DoTweenAlpha(CanvasGroup source, float alpha, float duration)
    {
        float startTime = Time.time;
        float startAlpha = source.alpha;

        if (duration <= 0) yield return true;

        // Mathf.Lerp clamps t to 0..1. With startAlpha 0, target 1 and duration 0.5, alpha is 0.5
        // at 0.25 s and exactly 1 once elapsed reaches 0.5. The loop ends when alpha is
        // approximately the target or elapsed passes duration.
        while (!Mathf.Approximately(source.alpha, alpha))
        {
            float elapsed = Time.time - startTime;
            source.alpha = Mathf.Lerp(startAlpha, alpha, elapsed / duration);
            
            if (Time.time - startTime > duration) break;

            yield return null;
        }
    }

    public static Coroutine TweenValue(this Scrollbar scrollbar, MonoBehaviour behavior, float value, float duration)
    {
        if (behavior.gameObject.activeInHierarchy)
        {
            return behavior.StartCoroutine(DoTweenValue(scrollbar, value, duration));
        }
        else
        {
            scrollbar.value = value;
        }

        return null;
    }

    private static IEnumerator DoTweenValue(Scrollbar scrollbar, float value, float duration)
    {
        float startTime = Time.time;
        float startValue = scrollbar.value;
        if (duration <= 0) yield return true;

        // Exact comparison works here because the clamped Lerp writes the target value itself once
        // elapsed reaches duration; the time check below also ends the loop.
        while (scrollbar.value != value)
        {
            float elapsed = Time.time - startTime;
            scrollbar.value = Mathf.Lerp(startValue, value, elapsed / duration);
            
            if (Time.time - startTime > duration) break;

            yield return null;
        }
    }

    public static RectTransform RectTransform(this GameObject gameObject)
    {
        return gameObject.GetComponent<RectTransform>();
    }

    public static RectTransform RectTransform(this MonoBehaviour monoBehaviour)
    {
        return monoBehaviour.GetComponent<RectTransform>();
    }

    public static RectTransform RectTransform(this Transform transform)
    {
        return transform.GetComponent<RectTransform>();
    }

    public static bool Click(this Button button)
    {
        var pointer = new PointerEventData(EventSystem.current);
        // Returns whether a pointer-click handler on the button's GameObject received the event;
        // no raycast takes place.
        return ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerClickHandler);
    }

	public static T AddMissingComponent<T> (this GameObject go) where T : Component
	{
		// Looks the component up again after adding, so the result is the existing component when
		// present or the newly added one.
		if(go.GetComponent<T>() == null)
			go.AddComponent<T>();
		return go.GetComponent<T>();
	}
}
