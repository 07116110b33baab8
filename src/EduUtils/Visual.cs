/*
 * Scene helpers for the games: a list of children of which one is shown, a cleaner that waits for
 * a particle effect to end, and a tutorial hand moved by DOTween tweens. ObjectSequence stores an
 * index and sets every listed child's active state whenever the index changes.
 * ParticleSystemCleaner polls its particle system each frame, then dispatches its done event once
 * and destroys its object. HelpingHandController uses a TimeCalculator to turn distances into
 * tween durations and chains tweens through their completion callbacks: move, press, circle, press
 * again, until StopClickAnimation kills them.
 */
using System;
using DG.Tweening;
using UnityEngine;
using EduUtils.Events;

namespace EduUtils.Visual
{
    /// <summary>
    /// A sprite with states: one of its listed children is shown, the others are hidden.
    /// </summary>
    public class ObjectSequence : MonoBehaviour
    {
        public GameObject[] children;
        private uint currentChildIndex;

        public uint CurrentChildIndex
        {
            get { return currentChildIndex; }
        }

        public GameObject CurrentChild
        {
            get { return children[currentChildIndex]; }
        }

        void Awake()
        {
            // An unset or empty list is left alone, so Awake cannot throw here; otherwise the
            // child at the stored index (0 unless set earlier) is shown and the rest are hidden.
            if (children != null && children.Length > 0)
            {
                setCurrentChildIndex(currentChildIndex);
            }
        }

        public void setCurrentChildIndex(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, name + " has no child " + index);
            // Negative values are rejected here, before the cast to uint would turn them into huge
            // indices.
            setCurrentChildIndex((uint)index);
        }

        public void setCurrentChildIndex(uint index)
        {
            // Valid indices run from 0 to Length - 1, e.g. 0 to 2 for three children.
            if (index >= children.Length)
                throw new ArgumentOutOfRangeException("index", index, name + " has " + children.Length + " children");
            currentChildIndex = index;
            for (int i = 0; i < children.Length; i++)
            {
                // Null entries are skipped, so choosing a null entry leaves every listed child
                // hidden.
                if (children[i] != null)
                    children[i].SetActive(i == index);
            }
        }
    }

    /// <summary>
    /// One colour sequence per form.
    /// </summary>
    public class MultiDimensionalSpriteArray : MonoBehaviour
    {
        public ObjectSequence[] elements;
    }

    /// <summary>
    /// On a particle effect: once its particle system has finished playing it tells so and destroys
    /// its GameObject.
    /// </summary>
    public class ParticleSystemCleaner : ParticleSystemEvent
    {
        private ParticleSystem particles;
        private bool done;

        void Awake()
        {
            particles = GetComponentInChildren<ParticleSystem>();
        }

        void Update()
        {
            if (done)
                return;
            // Without a ParticleSystem among its children, the object finishes on its first
            // Update.
            if (particles != null && particles.IsAlive())
                return;
            done = true;
            dispatchParticleSystemDone();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Turns a distance into a duration: moving distance units takes time seconds.
    /// </summary>
    [Serializable]
    public class TimeCalculator
    {
        private float distance;
        private float time;

        public TimeCalculator(float distance, float time)
        {
            this.distance = distance;
            this.time = time;
        }

        public float calcTime(float d)
        {
            // With the hand's default (1, 0.2), a distance of 3 gives 3 * 0.2 / 1 = 0.6 seconds.
            return d * time / distance;
        }

        public float calcTime(Vector3 a, Vector3 b)
        {
            return calcTime(Vector3.Distance(a, b));
        }
    }

    /// <summary>
    /// The tutorial hand: goes to a target and presses it over and over, circling it between presses
    /// while doCircleAnimation.
    /// </summary>
    public class HelpingHandController : MonoBehaviour
    {
        private const float pressTime = 0.3f;
        private const float pressDepth = 0.2f;
        private const float circleRadius = 0.3f;
        private const int circleSteps = 8;

        public bool doCircleAnimation = true;
        public float dTime;
        private TimeCalculator timeCalc = new TimeCalculator(1f, 0.2f);
        private Vector3 target;

        public void StartClickAnimation(Vector3 target)
        {
            // Killing first stops an earlier cycle from moving the hand toward the old target.
            StopClickAnimation();
            gameObject.SetActive(true);
            this.target = target;
            float moveTime = timeCalc.calcTime(transform.position, target);
            // E.g. 2 units away: 0.4 s to move plus 0.3 s for the press gives 0.7.
            dTime = moveTime + pressTime;
            transform.DOMove(target, moveTime).SetEase(Ease.Linear).OnComplete(press);
        }

        public void StopClickAnimation()
        {
            // Each step starts the next only from its OnComplete, so killing the transform's
            // tweens ends the whole cycle.
            transform.DOKill();
        }

        public void UpdateTimeCalcSpeed(float s)
        {
            timeCalc = new TimeCalculator(1f, s);
        }

        private void press()
        {
            // Two yoyo loops of pressTime / 2 go down by pressDepth and back, ending on the target
            // after pressTime.
            transform.DOMove(target + Vector3.down * pressDepth, pressTime / 2f).SetEase(Ease.Linear)
                .SetLoops(2, LoopType.Yoyo).OnComplete(() => circle(1));
        }

        private void circle(int step)
        {
            if (!doCircleAnimation || step > circleSteps)
            {
                press();
                return;
            }
            // The points lie on a circle of radius 0.3 centred 0.3 above the target: step 2 gives
            // target + (0.3, 0.3), step 4 target + (0, 0.6), step 8 the target again.
            double angle = 2 * Math.PI * step / circleSteps;
            Vector3 point = target + new Vector3((float)Math.Sin(angle) * circleRadius,
                (1f - (float)Math.Cos(angle)) * circleRadius, 0f);
            transform.DOMove(point, timeCalc.calcTime(transform.position, point)).SetEase(Ease.Linear)
                .OnComplete(() => circle(step + 1));
        }
    }
}
