using UnityEngine;

namespace Physical {
    /// <summary>Marks ground that carries whatever stands on it.</summary>
    public sealed class MovingPlatform : MonoBehaviour {
    }
}
