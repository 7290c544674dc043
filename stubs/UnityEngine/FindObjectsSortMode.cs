// Stand-in for UnityEngine.FindObjectsSortMode, written so that the game's code compiles here.
namespace UnityEngine
{
    public enum FindObjectsSortMode
    {
        None,
    }
}
