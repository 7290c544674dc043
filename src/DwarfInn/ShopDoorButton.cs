/*
 * Exposes, read-only, a flag set through its serialized shopSide field.
 */
using UnityEngine;

namespace DwarfInn
{
    public sealed class ShopDoorButton : MonoBehaviour
    {
        [Tooltip("Whether this button stands on the shop's side of the door rather than the inn's.")]
        [SerializeField] private bool shopSide;

        public bool ShopSide => shopSide;
    }
}
