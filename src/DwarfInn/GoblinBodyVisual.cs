using UnityEngine;

namespace DwarfInn
{
    public sealed class GoblinBodyVisual : MonoBehaviour
    {
        /// <summary>Null until a body has been built.</summary>
        public Transform Head { get; set; }
    }
}
