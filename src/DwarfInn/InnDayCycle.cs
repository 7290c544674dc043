/*
 * Advances an hour value from startHour by hoursPerSecond times each frame's deltaTime. It reports
 * once that value reaches the cleanup deadline hour, which is 12 by default.
 */
using UnityEngine;

namespace DwarfInn
{
    public sealed class InnDayCycle : MonoBehaviour
    {
        [SerializeField, Range(0f, 24f)] private float startHour = 8f;

        [Tooltip("In-game hours that pass per real second.")]
        [SerializeField, Min(0f)] private float hoursPerSecond = 0.02f;

        [SerializeField, Range(0f, 24f)] private float cleanupDeadlineHour = 12f;

        public float Hour { get; private set; }
        public bool IsPastCleanupDeadline => Hour >= cleanupDeadlineHour;

        private void Awake()
        {
            Hour = startHour;
        }

        private void Update()
        {
            // Hour is never wrapped at 24; at 0.02 hours a second, each in-game hour takes 50 real
            // seconds.
            Hour += hoursPerSecond * Time.deltaTime;
        }
    }
}
