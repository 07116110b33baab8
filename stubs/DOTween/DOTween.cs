// Stand-in for DOTween (DG.Tweening): tweens that move their targets on the engine's simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub knows only four eases; DOTween has many more.
    /// </summary>
    public enum Ease { Linear, InSine, OutQuad, InOutCubic }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool started, killed, paused;
        /// <summary>Reads the start values.</summary>
        internal Action begin;
        /// <summary>Applies the eased progress of the current loop.</summary>
        internal Action<float> apply;

        internal float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Progress in the loop: backwards on the odd loops of a yoyo.</summary>
        internal void Apply(float t)
        {
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) t = 1 - t;
            apply(Eased(Math.Min(1, Math.Max(0, t))));
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object && (UnityEngine.Object)target == null; }
        }

        internal void Begin()
        {
            if (started) return;
            started = true;
            begin();
        }

        internal void Update(float dt)
        {
            if (killed || paused) return;
            if (TargetGone) { killed = true; return; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            Begin();
            position += dt;
            while (!killed && position >= duration)
            {
                Apply(1);
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return;
                }
                position = duration > 0 ? position - duration : 0;
                if (duration <= 0) return;
            }
            if (!killed) Apply(position / duration);
        }

        void Finish()
        {
            killed = true;
            if (onComplete != null) onComplete();
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !TargetGone)
            {
                Begin();
                Apply(1);
                Finish();
            }
            killed = true;
        }

        public void Goto(float to)
        {
            if (killed || TargetGone) return;
            Begin();
            position = Math.Min(to, duration);
            Apply(duration > 0 ? position / duration : 1);
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        internal static Tweener Add(object target, float duration, Action begin, Action<float> apply)
        {
            // When the runner object has been destroyed, this stub drops every tween still listed
            // and makes a new runner; DOTween keeps its own runner across scene loads.
            if (runner == null)
            {
                tweens.Clear();
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            Tweener t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray()) t.Update(dt);
            tweens.RemoveAll(t => t.killed);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (!t.killed && (target == null || t.target == target)) { t.Kill(complete); n++; }
            return n;
        }

        internal static void Pause(object target)
        {
            foreach (Tween t in tweens)
                if (t.target == target) t.paused = true;
        }

        public static int KillAll(bool complete = false) { return Kill(null, complete); }
    }

    /// <summary>The hidden engine object that advances the tweens every frame.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Update(Time.deltaTime); }
    }
}
