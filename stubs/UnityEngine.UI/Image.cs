// Stand-in for Unity UI's Image, written so that the game's code runs here; nothing is drawn.
namespace UnityEngine.UI
{
    public sealed class Image : Graphic
    {
    }
}
