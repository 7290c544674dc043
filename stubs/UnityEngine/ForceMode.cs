// Stand-in for UnityEngine.ForceMode, written so that the game's code compiles here.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
    }
}
