/*
 * Tracks one timed effect and reports the fraction still left, from 1 at its start down to 0 at
 * its end.
 */
using UnityEngine;

namespace Actors
{
    public sealed class ActorRestraint : MonoBehaviour
    {
        private float effectStart;
        private float effectEnd;

        /// <summary>
        /// This is 0 before any effect is started, since both times are 0; an 8 s effect has 0.625
        /// left after 3 s.
        /// </summary>
        public float TimedEffectRemaining01 => effectEnd > effectStart
            ? Mathf.Clamp01((effectEnd - Time.time) / (effectEnd - effectStart))
            : 0f;

        public void StartTimedEffect(float seconds)
        {
            effectStart = Time.time;
            effectEnd = Time.time + seconds;
        }
    }
}
