// Stand-in for Unity UI's Shadow, written so that the game's code runs here; nothing is drawn.
namespace UnityEngine.UI
{
    public sealed class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; }

        public Vector2 effectDistance { get; set; }
    }
}
