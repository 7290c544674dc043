/*
 * A member-less ActorState subclass, so only its type tells it apart.
 */
namespace Actors
{
    public sealed class InvestigateState : ActorState
    {
    }
}
