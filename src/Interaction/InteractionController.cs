using Player;
using PurrNet;
using UnityEngine;

namespace Interaction {
    public sealed class InteractionController : NetworkBehaviour {
        [Tooltip("Metres a client's reported contact may lie off its capsule on the host and still be trusted."), SerializeField, Min(0)]
        float pushReachTolerance = 0.75f;

        PlayerMotor motor;

        void Awake() => motor = GetComponent<PlayerMotor>();

        /// <summary>False on the host, which applies the push itself; a client hands it to the host.</summary>
        public bool TryRequestPush(Rigidbody body, Vector3 point) {
            if (isServer)
                return false;
            // The host's copy of this motor does not simulate, so its velocity there is zero.
            PushOnHost(body, point, motor ? motor.PlanarVelocity : Vector3.zero);
            return true;
        }

        [ServerRpc]
        void PushOnHost(Rigidbody body, Vector3 point, Vector3 velocity) {
            if (!motor || !motor.IsPushPointReachable(point, pushReachTolerance))
                return;
            Vector3 planar = new Vector3(velocity.x, 0f, velocity.z);
            motor.ServerPushBody(body, point, planar.normalized, planar.magnitude);
        }
    }
}
