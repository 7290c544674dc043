/*
 * Reports whether its object is active in the hierarchy and the world height of the sign's top;
 * the waiting flag is set from outside.
 */
using UnityEngine;

namespace DwarfInn
{
    public sealed class GuestOfferView : MonoBehaviour
    {
        [Tooltip("Metres from this object's origin up to the top of the request sign.")]
        [SerializeField] private float signHeight = 0.6f;

        public bool IsWaiting { get; set; }
        public bool IsShowing => gameObject.activeInHierarchy;
        public float TopHeight => transform.position.y + signHeight;
    }
}
