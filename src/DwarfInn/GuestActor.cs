/*
 * Keeps a static list of the guests that are currently enabled. Each guest holds flags, a stage,
 * and a timed glove sleep whose remaining fraction it reports.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DwarfInn
{
    public sealed class GuestActor : MonoBehaviour
    {
        /// <summary>
        /// OnEnable adds to this list and OnDisable removes from it, so Live holds only enabled
        /// guests, each once.
        /// </summary>
        private static readonly List<GuestActor> live = new List<GuestActor>();

        private float gloveSleepStart;
        private float gloveSleepEnd;

        public static IReadOnlyList<GuestActor> Live => live;

        // Driven by the guest's behaviour system, which is not part of this build.
        public bool IsDead { get; set; }
        public GuestStage Stage { get; set; }
        public bool IsGenerous { get; set; }
        public bool IsDruggedReplicated { get; set; }

        /// <summary>
        /// This includes inactive children, so the offer is found even while its object is hidden.
        /// </summary>
        public GuestOfferView Offer => GetComponentInChildren<GuestOfferView>(true);
        public Actors.ActorBrain Brain => GetComponent<Actors.ActorBrain>();

        /// <summary>
        /// This is 0 when no sleep was started; a 6 s sleep reads 0.5 after 3 s and 0 from 6 s on.
        /// </summary>
        public float GloveSleepRemaining01 => gloveSleepEnd > gloveSleepStart
            ? Mathf.Clamp01((gloveSleepEnd - Time.time) / (gloveSleepEnd - gloveSleepStart))
            : 0f;

        public void StartGloveSleep(float seconds)
        {
            gloveSleepStart = Time.time;
            gloveSleepEnd = Time.time + seconds;
        }

        private void OnEnable()
        {
            live.Add(this);
        }

        private void OnDisable()
        {
            live.Remove(this);
        }
    }
}
