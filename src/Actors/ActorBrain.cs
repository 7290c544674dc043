/*
 * Holds a replicated actor state that other code sets and reads; it has no behaviour of its own.
 */
using UnityEngine;

namespace Actors
{
    public sealed class ActorBrain : MonoBehaviour
    {
        public ActorState ReplicatedState { get; set; }
    }
}
