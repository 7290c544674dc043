// Stand-in for UnityEngine.QueryTriggerInteraction, written so that the game's code compiles here.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal, Ignore, Collide,
    }
}
