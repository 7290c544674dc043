// Stand-in for UnityEngine.EntityId, written so that the game's code runs here.
namespace UnityEngine
{
    public readonly record struct EntityId(int Value);
}
