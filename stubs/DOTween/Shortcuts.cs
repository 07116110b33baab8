// Stand-in for DOTween's shortcut extensions on Transform, SpriteRenderer and Component.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// A fixed seed makes every run give the same shake offsets; DOTween's shakes come out
        /// different each run.
        /// </summary>
        static readonly System.Random shakeRandom = new System.Random(0);

        static Tweener To(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = Vector3.zero, change = Vector3.zero;
            Tweener tw = null;
            tw = DOTween.Add(t, duration, () => { from = get(); change = end(from) - from; }, p =>
            {
                float loop = tw.loopType == LoopType.Incremental ? tw.completedLoops : 0;
                set(from + change * (loop + p));
            });
            return tw;
        }

        /// <summary>
        /// snapping is ignored here and in the other moves; in DOTween it rounds the values to
        /// whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.position, v => t.position = v, from => endValue);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.position, v => t.position = new Vector3(v.x, t.position.y, t.position.z), from => new Vector3(endValue, from.y, from.z));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () => t.position, v => t.position = new Vector3(t.position.x, v.y, t.position.z), from => new Vector3(from.x, endValue, from.z));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => t.localScale, v => t.localScale = v, from => endValue);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, from => mode == RotateMode.FastBeyond360 ? endValue : from + new Vector3(Shortest(endValue.x - from.x), Shortest(endValue.y - from.y), Shortest(endValue.z - from.z)));
        }

        static float Shortest(float d)
        {
            d %= 360;
            if (d > 180) d -= 360;
            if (d < -180) d += 360;
            return d;
        }

        /// <summary>Blendable tweens add what they moved since the last frame, so several add up.</summary>
        static Tweener By(Transform t, float duration, Vector3 by, Action<Vector3> add)
        {
            Vector3 done = Vector3.zero;
            Tweener tw = null;
            tw = DOTween.Add(t, duration, () => { }, p =>
            {
                Vector3 now = by * p;
                if (tw.loopType == LoopType.Incremental) now = now + by * tw.completedLoops;
                else if (p <= 0) done = Vector3.zero;
                add(now - done);
                done = now;
            });
            return tw;
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
        {
            return By(t, duration, byValue, d => t.localPosition = t.localPosition + d);
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return By(t, duration, byValue, d => t.localEulerAngles = t.localEulerAngles + d);
        }

        /// <summary>Random offsets around the start value that end where they began.</summary>
        static Tweener Shake(Transform t, float duration, Vector3 strength, bool fadeOut, Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(t, duration, () => from = get(), p =>
            {
                float amount = p <= 0 || p >= 1 ? 0 : fadeOut ? 1 - p : 1;
                Vector3 r = new Vector3(Next(), Next(), Next());
                set(from + new Vector3(r.x * strength.x, r.y * strength.y, r.z * strength.z) * amount);
            });
        }

        static float Next() { return (float)shakeRandom.NextDouble() * 2 - 1; }

        /// <summary>
        /// vibrato and randomness are ignored: this stub picks a new random offset every frame,
        /// while DOTween uses vibrato to set how many shakes happen.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(t, duration, strength, fadeOut, () => t.localPosition, v => t.localPosition = v);
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(t, duration, strength, fadeOut, () => t.localEulerAngles, v => t.localEulerAngles = v);
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return t.DOShakeRotation(duration, new Vector3(0, 0, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(t, duration, new Vector3(strength, strength, strength), fadeOut, () => t.localScale, v => t.localScale = v);
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(r, duration, () => from = r.color.a, p =>
            {
                Color c = r.color;
                c.a = from + (endValue - from) * p;
                r.color = c;
            });
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        /// <summary>
        /// Returns nothing in this stub; DOTween's DOPause gives the number of tweens it paused.
        /// </summary>
        public static void DOPause(this Component target) { DOTween.Pause(target); }
    }
}
