/*
 * Exposes a serialized takeoff time into the joyful jump clip, 0.6 s by default.
 */
using UnityEngine;

namespace Player {
    public sealed class RigClipAnimator : MonoBehaviour {
        [Tooltip("Seconds into the joyful jump clip at which the feet leave the ground."), SerializeField, Min(0)]
        float joyfulJumpTakeoffSeconds = 0.6f;

        public float JoyfulJumpTakeoffSeconds => joyfulJumpTakeoffSeconds;
    }
}
