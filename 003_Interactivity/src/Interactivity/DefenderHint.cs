/*
 * Animates an arrow hint by scrolling its material's texture offset horizontally and fading its
 * tint alpha. OnEnable resets it to the start offset. ActivateHighlight starts or stops the scroll
 * and makes the arrow opaque. In Update, the first pass scrolls at a constant unscaled speed.
 * After the offset wraps past 1, it runs through OffsetCurve and fades until EndOffset, then
 * holds.
 */
using UnityEngine;

namespace Interactivity
{
    public class DefenderHint : MonoBehaviour
    {
        public AnimationCurve AlphaAnimation;

        const float AnimSpeed = 1.5f;
        const float AlphaRate = 5.0f;
        const float MinDisplayingAlpha = 0.2f;
        private float HintOffset = 0.3f;
        private int loopCount = 0;

        public AnimationCurve OffsetCurve;

        const float StartOffset = 0.65f;
        const float AnimationStartOffset = 0.3f;
        const float EndOffset = 0.95f;

        const string TextureName = "_MainTex";
        const string ColorName = "_TintColor";

        private bool ArrowAnimating = false;
        void OnEnable()
        {
            // Stopped on enable until ActivateHighlight starts it.
            ArrowAnimating = false;

            HintOffset = StartOffset;
            gameObject.renderer.material.SetTextureOffset(TextureName, new Vector2(HintOffset, 0));

            float alpha = AlphaAnimation.Evaluate(1);
            SetAlpha(alpha);
        }

        public void ActivateHighlight(bool active)
        {
            ArrowAnimating = active;

            if (ArrowAnimating)
            {
                // Make it visible
                Color textureColor = gameObject.renderer.material.GetColor(ColorName);
                textureColor.a = 1.0f;
                gameObject.renderer.material.SetColor(ColorName, textureColor);
                // Restarting resets the pass count, so the next activation scrolls the full first
                // pass again.
                loopCount = 0;
            }
        }

        public void SetAlpha(float alpha)
        {
            Color textureColor = gameObject.renderer.material.GetColor(ColorName);
            textureColor.a = alpha;
            gameObject.renderer.material.SetColor(ColorName, textureColor);
        }

        void Update()
        {
            if (ArrowAnimating)
            {
                // Unscaled time keeps the arrow moving when the time scale is zero. From 0.65 at
                // 1.5 per second, the first wrap comes after about 0.23 seconds.
                float offsetDelta = Time.unscaledDeltaTime * AnimSpeed;
                if (loopCount < 1)
                {
                    HintOffset += offsetDelta;

                    //We want to keep the arrow visible
                }
                else
                {
                    if (HintOffset < EndOffset)
                    {
                        // Move it with the delta
                        HintOffset += offsetDelta;

                        // Normalize our current arrow's offset between the "animation end offset" and the "static end offset" to evaluate the appropriate alpha
                        float normalizedOffset = HintOffset / EndOffset;
                        // Offset is divided by EndOffset, so 0.95 maps to 1, the end of the alpha
                        // curve.
                        float alpha = AlphaAnimation.Evaluate(normalizedOffset);

                        // Update our arrows alpha so the leftover arrows fade out.
                        SetAlpha(alpha);
                    }
                    else
                    {
                        HintOffset = EndOffset;
                    }
                }

                // Wrapping past 1 counts passes; only pass one is remapped through OffsetCurve.
                while (HintOffset > 1.0f)
                {
                    HintOffset -= 1;
                    loopCount++;
                }

                float correctedOffset = HintOffset;
                if (loopCount == 1)
                {
                    correctedOffset = OffsetCurve.Evaluate(HintOffset);
                }

                gameObject.renderer.material.SetTextureOffset(TextureName, new Vector2(correctedOffset, 0));
            }
        }
    }
}
