// Stand-in for DOTween's shortcut extensions (DG.Tweening): Transform/RectTransform/UI tweens that set the target's fields each frame, plus DOComplete/DOKill by target.
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float p) { return a + (b - a) * p; }
        internal static Color Lerp(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }
        // Decaying oscillation used by the punch tweens: 0 at both ends.
        internal static float Punch(float p, int vibrato)
        {
            return (float)(Math.Sin(p * Math.PI * Math.Max(1, vibrato)) * (1.0 - p));
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        /// <summary>
        /// The snapping argument is ignored here and in the jump and anchor tweens, so values are
        /// never rounded to whole numbers, unlike DOTween, which snaps them to integers when
        /// snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.position,
                p => target.position = Lerp(start, endValue, p));
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return TweenManager.Add(new Sequence(), target, duration, () => start = target.position,
                p => target.position = Lerp(start, endValue, p) + new Vector3(0f, jumpPower * (float)Math.Abs(Math.Sin(p * Math.PI * Math.Max(1, numJumps))), 0f));
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return TweenManager.Add(new Sequence(), target, duration, () => start = target.localPosition,
                p => target.localPosition = Lerp(start, endValue, p) + new Vector3(0f, jumpPower * (float)Math.Abs(Math.Sin(p * Math.PI * Math.Max(1, numJumps))), 0f));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.one;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.localScale,
                p => target.localScale = Lerp(start, endValue, p));
        }

        /// <summary>
        /// The elasticity argument is ignored here and in DOPunchRotation; the sine always swings
        /// past the start to the opposite side, as DOTween does only with elasticity 1.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.one;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.localScale,
                p => target.localScale = start + punch * Punch(p, vibrato));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Quaternion start = Quaternion.identity;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.localRotation,
                p => target.localRotation = start * Quaternion.Euler(punch * Punch(p, vibrato)));
        }

        /// <summary>
        /// The randomness and vibrato arguments are ignored: the offset is drawn afresh every frame
        /// on x and y only, and its size shrinks with progress when fadeOut is set, so at p 0.5
        /// with strength 1 each axis moves at most 0.5.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.localPosition,
                p =>
                {
                    float s = p >= 1f ? 0f : strength * (fadeOut ? 1f - p : 1f);
                    target.localPosition = start + new Vector3(TweenManager.Rand() * s, TweenManager.Rand() * s, 0f);
                });
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.localRotation,
                p =>
                {
                    float s = p >= 1f ? 0f : strength * (fadeOut ? 1f - p : 1f);
                    target.localRotation = start * Quaternion.Euler(new Vector3(0f, 0f, TweenManager.Rand() * s));
                });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.anchoredPosition,
                p => target.anchoredPosition = Lerp(start, endValue, p));
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.alpha,
                p => target.alpha = start + (endValue - start) * p);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.color.a,
                p => { Color c = target.color; c.a = start + (endValue - start) * p; target.color = c; });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color start = Color.white;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.color,
                p => target.color = ShortcutExtensions.Lerp(start, endValue, p));
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.color.a,
                p => { Color c = target.color; c.a = start + (endValue - start) * p; target.color = c; });
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TextMeshProUGUI target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Add(new Tweener(), target, duration, () => start = target.color.a,
                p => { Color c = target.color; c.a = start + (endValue - start) * p; target.color = c; });
        }
    }
}
