// Stand-in for DOTween's shortcut extensions (DG.Tweening): tweens of a Transform, RectTransform, SpriteRenderer, UI
// graphic or CanvasGroup. Each keeps the object as its target; shakes are a steady oscillation that ends at the start value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>A tween from the value read when it starts to the end worked out from that start value.</summary>
        static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, Func<T, T> endFrom,
            Func<T, T, float, T> lerp, Func<T, T, float> distance)
        {
            var tween = new Tweener { target = target, duration = duration };
            tween.startup = () =>
            {
                var start = get();
                var end = endFrom(start);
                tween.apply = p => set(lerp(start, end, p));
                return distance(start, end);
            };
            return DOTween.Add(tween);
        }

        static Tweener To(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> endFrom) =>
            To(target, duration, get, set, endFrom, Vector3.LerpUnclamped, Vector3.Distance);
        static Tweener To(object target, float duration, Func<float> get, Action<float> set, float end) =>
            To(target, duration, get, set, _ => end, Mathf.LerpUnclamped, (a, b) => Math.Abs(b - a));
        static Tweener To(object target, float duration, Func<Color> get, Action<Color> set, Color end) =>
            To(target, duration, get, set, _ => end, (a, b, p) => a + (b - a) * p, (a, b) => ((Vector3)(Vector4)(b - a)).magnitude);

        /// <summary>An oscillation about the start value, strength wide, vibrato times over the tween, back to the start at the end.</summary>
        static Tweener Shake(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 strength, int vibrato, bool fadeOut)
        {
            var tween = To(target, duration, get, set, start => start, (start, _, p) =>
                p >= 1f ? start : start + strength * (float)Math.Sin(2 * Math.PI * vibrato * p) * (fadeOut ? 1f - p : 1f), (a, b) => 0f);
            tween.ease = Ease.Linear;
            return tween;
        }

        /// <summary>Moves to the end while rising and falling jumpPower high, numJumps times.</summary>
        static Sequence Jump(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, float jumpPower, int numJumps)
        {
            var tween = DOTween.Add(new Sequence { target = target, duration = duration });
            tween.startup = () =>
            {
                var start = get();
                tween.apply = p =>
                {
                    var part = p * Math.Max(1, numJumps) % 1f;
                    set(Vector3.LerpUnclamped(start, end, p) + Vector3.up * (jumpPower * 4f * part * (1f - part)));
                };
                return Vector3.Distance(start, end);
            };
            return tween;
        }

        static Vector3 RotationEnd(Vector3 start, Vector3 end, RotateMode mode) => mode == RotateMode.Fast
            ? start + new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z))
            : end;

        /// <summary>
        /// The snapping argument is ignored here and in every other shortcut that takes one, while
        /// DOTween rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.position, v => target.position = v, _ => endValue);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.position, v => target.position = v, s => new Vector3(endValue, s.y, s.z));
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.position, v => target.position = v, s => new Vector3(s.x, endValue, s.z));
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            To(target, duration, () => target.localPosition, v => target.localPosition = v, s => new Vector3(s.x, endValue, s.z));
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, _ => endValue);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            To(target, duration, () => target.eulerAngles, v => target.eulerAngles = v, s => RotationEnd(s, endValue, mode));
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            To(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, s => RotationEnd(s, endValue, mode));
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(target, duration, () => target.position, v => target.position = v, endValue, jumpPower, numJumps);
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) =>
            Jump(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps);
        /// <summary>
        /// The randomness argument is ignored. The stub shakes along a fixed sine, while DOTween
        /// shakes in random directions within the randomness angle.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Shake(target, duration, () => target.localPosition, v => target.localPosition = v, new Vector3(strength, strength, 0f), vibrato, fadeOut);
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true) =>
            Shake(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, strength, vibrato, fadeOut);
        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Shake(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = v, new Vector3(strength, strength, 0f), vibrato, fadeOut);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            To(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            To(target, duration, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            To(target, duration, () => target.color, c => target.color = c, endValue);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue));
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            To(target, duration, () => target.alpha, v => target.alpha = v, endValue);

        /// <summary>Kills the tweens whose target is this object; the number killed.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
