/*
 * Holds a ragdoll flag, set from outside.
 */
using UnityEngine;

namespace Player {
    public sealed class NetworkRagdoll : MonoBehaviour {
        public bool IsRagdolled { get; set; }
    }
}
