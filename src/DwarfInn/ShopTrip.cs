/*
 * Holds a flag for whether the trip is at the shop, set from outside.
 */
using UnityEngine;

namespace DwarfInn
{
    public sealed class ShopTrip : MonoBehaviour
    {
        public bool IsAtShop { get; set; }
    }
}
