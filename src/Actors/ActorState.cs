/*
 * Base class for the states an actor brain holds; it has no members.
 */
namespace Actors
{
    public abstract class ActorState
    {
    }
}
