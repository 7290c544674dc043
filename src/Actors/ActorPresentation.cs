/*
 * Exposes, read-only, a head transform set through its serialized field.
 */
using UnityEngine;

namespace Actors
{
    public sealed class ActorPresentation : MonoBehaviour
    {
        [SerializeField] private Transform head;

        public Transform Head => head;
    }
}
