// Stand-in for DOTween (DG.Tweening): tweens that interpolate over time in the player loop (on the frame hooks, by
// Time.deltaTime), with eases, delays, loops, speed-based durations and completion callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// This stub offers only these eases, while DOTween has many more, such as the In and InOut
    /// forms of each curve and the Elastic eases.
    /// </summary>
    public enum Ease { Unset, Linear, OutSine, InOutSine, OutQuad, OutBack, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal Tween() { }
        internal object target;
        internal float duration, delay, delayElapsed, position, overshoot = 1.70158f;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased, active = true, playing = true, started, complete;
        /// <summary>Takes the start value when the tween first runs; gives the distance a speed-based tween covers.</summary>
        internal Func<float> startup;
        /// <summary>Sets the value for a progress: the loops done plus the eased part of the current one.</summary>
        internal Action<float> apply;
        public TweenCallback onComplete;

        internal void Advance(float dt)
        {
            if (delayElapsed < delay) { delayElapsed += dt; if (delayElapsed < delay) return; dt = delayElapsed - delay; }
            if (!started)
            {
                started = true;
                var distance = startup();
                if (speedBased) duration = duration > 0 ? distance / duration : 0f;
            }
            position += dt;
            const float epsilon = 1e-5f;   // float steps that add up to the duration count as reaching it
            while (duration > 0 && position >= duration - epsilon && (loops < 0 || completedLoops < loops - 1)) { position = Math.Max(0f, position - duration); completedLoops++; }
            var done = loops >= 0 && position >= duration - epsilon;
            Apply(done ? 1f : duration > 0 ? position / duration : 0f);
            if (done) Finish();
        }

        internal void Apply(float fraction)
        {
            var back = loopType == LoopType.Yoyo && completedLoops % 2 == 1;
            var eased = DOTween.Evaluate(ease, back ? 1f - fraction : fraction, overshoot);
            apply(loopType == LoopType.Incremental ? completedLoops + eased : eased);
        }

        internal void Finish()
        {
            complete = true;
            playing = false;
            DOTween.Call(onComplete);
            if (complete) active = false;   // unless a callback restarted it
        }

        internal void Rewind()
        {
            delayElapsed = position = 0f;
            completedLoops = 0;
            complete = false;
            playing = true;
            if (started) Apply(0f);
        }
    }

    public class Tweener : Tween { internal Tweener() { } }
    public sealed class Sequence : Tween { internal Sequence() { } }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.FrameHooks += Update;
            EngineHost.ResetHooks += () => _tweens.Clear();
        }

        static void Update()
        {
            foreach (var t in _tweens.ToList())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) t.active = false;
                else if (t.playing) t.Advance(Time.deltaTime);
            }
            _tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Kills the tweens of a target (the object a shortcut was called on); with complete, they first jump to their end.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var killed = _tweens.Where(t => t.active && ReferenceEquals(t.target, target)).ToList();
            foreach (var t in killed) t.Kill(complete);
            return killed.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var killed = _tweens.Where(t => t.active).ToList();
            foreach (var t in killed) t.Kill(complete);
            return killed.Count;
        }

        internal static T Add<T>(T tween) where T : Tween { _tweens.Add(tween); return tween; }

        internal static void Call(TweenCallback callback)
        {
            try { callback?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(Math.PI * t)) / 2;
                case Ease.OutBack: t -= 1; return t * t * ((overshoot + 1) * t + overshoot) + 1;
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2 - t);   // OutQuad, the default ease
            }
        }
    }

    /// <summary>Settings and control of a tween. Like DOTween, each tolerates a null tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        /// <summary>
        /// The period argument is ignored here. In DOTween it shapes the Elastic and Flash eases,
        /// which this stub does not offer.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot, float period) where T : Tween { if (t != null) t.overshoot = overshoot; return t.SetEase(ease); }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { if (t != null) t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { if (t != null) t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        /// <summary>The duration given becomes a speed (units, or degrees, a second).</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (t != null) t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.complete)
            {
                if (!t.started) { t.started = true; t.startup(); }
                if (t.loops > 0) t.completedLoops = t.loops - 1;
                t.Apply(1f);
                t.Finish();
            }
            t.active = false;
        }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static T Play<T>(this T t) where T : Tween { if (t != null && t.active && !t.complete) t.playing = true; return t; }
        public static void Restart(this Tween t) { if (t != null && t.active) t.Rewind(); }
        /// <summary>Seconds played, without the delay.</summary>
        public static float Elapsed(this Tween t, bool includeLoops = true) =>
            t == null ? 0f : t.position + (includeLoops ? t.completedLoops * t.duration : 0f);
    }
}
