// Stand-in for UnityEngine.Canvas, written so that the game's code runs here; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
