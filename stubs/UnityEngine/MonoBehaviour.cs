// Stand-in for UnityEngine.MonoBehaviour, written so that the game's code runs here.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
