// Stand-in for DOTween: tweens driven by the engine's frames (Engine.Tick, once a frame after Update).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Restart and Yoyo exist here. DOTween also has LoopType.Incremental.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>Unset means the default, OutQuad.</summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InCirc, InExpo }

    public abstract class Tween
    {
        internal readonly UnityEngine.Object target;
        internal readonly float duration;
        readonly Action<float> apply; // takes the eased position, 0 = start value, 1 = end value
        readonly int createdFrame;
        internal Ease ease = Ease.Unset;
        internal bool unscaled, autoKill = true;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete, onKill;
        float elapsed;
        bool paused, finished;
        internal bool killed;

        /// <summary>begin takes the start value; on a missing target the tween is dead at once, as DOTween drops it.</summary>
        internal Tween(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            createdFrame = Time.frameCount;
            if (target == null) { killed = true; return; }
            apply = begin();
            TweenManager.Add(this);
        }

        public bool IsPlaying() { return !killed && !paused && !finished; }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Finish();
            if (killed) return;
            killed = true;
            TweenManager.Call(onKill);
        }

        /// <summary>To the end (after all loops), OnComplete, then killed unless autoKill is off. No effect on endless loops.</summary>
        public void Complete()
        {
            if (killed || finished || loops < 0) return;
            Finish();
            if (autoKill) Kill();
        }

        /// <summary>Back to the start value, paused.</summary>
        public void Rewind()
        {
            if (killed) return;
            elapsed = 0f;
            finished = false;
            paused = true;
            SafeApply(0f);
        }

        void Finish()
        {
            if (finished) return;
            finished = true;
            elapsed = loops < 0 ? elapsed : duration * loops;
            SafeApply(EndPosition());
            TweenManager.Call(onComplete);
        }

        float EndPosition()
        {
            if (duration <= 0f) return 1f;
            return loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? Eases.Evaluate(ease, 0f) : Eases.Evaluate(ease, 1f);
        }

        float Position(float e)
        {
            int loop = (int)Math.Floor(e / duration);
            float t = (e - loop * duration) / duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return Eases.Evaluate(ease, t);
        }

        void SafeApply(float k)
        {
            if (target == null) return;
            apply(k);
        }

        internal void Update()
        {
            if (killed) return;
            if (target == null) { Kill(); return; }
            if (paused || finished || createdFrame == Time.frameCount) return;
            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (duration <= 0f || (loops > 0 && elapsed >= duration * loops))
            {
                Finish();
                if (autoKill) Kill();
            }
            else SafeApply(Position(elapsed));
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin) : base(target, duration, begin) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        /// <summary>loops: -1 for ever; Yoyo counts each way as one loop.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager() { Engine.Tick += Update; }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static IEnumerable<Tween> Live(UnityEngine.Object target)
        {
            return tweens.FindAll(t => !t.killed && ReferenceEquals(t.target, target));
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray()) t.Update();
            tweens.RemoveAll(t => t.killed);
        }

        /// <summary>A callback that throws doesn't stop the other tweens: its error reaches the engine next frame.</summary>
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e)
            {
                var info = ExceptionDispatchInfo.Capture(e);
                Engine.Post(() => info.Throw());
            }
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            // DOTween offers many more eases, such as InOutSine or OutBack. In this stub the enum
            // holds only these five, and both Unset and OutQuad fall to the default branch, which
            // is OutQuad.
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }
}
