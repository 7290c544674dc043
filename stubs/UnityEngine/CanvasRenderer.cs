// Stand-in for UnityEngine.CanvasRenderer, written so that the game's code runs here; nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
    }
}
