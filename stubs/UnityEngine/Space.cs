// Stand-in for UnityEngine.Space, written so that the game's code compiles here.
namespace UnityEngine
{
    public enum Space
    {
        World, Self,
    }
}
