/*
 * Records an owning interaction controller; IsHeldBy is false for a null or destroyed controller
 * and otherwise compares it with that owner.
 */
using Interaction;
using UnityEngine;

namespace Physical {
    public sealed class PhysicalItem : MonoBehaviour {
        public InteractionController OwnerInteraction { get; set; }

        public bool IsHeldBy(InteractionController interaction) => interaction && OwnerInteraction == interaction;
    }
}
