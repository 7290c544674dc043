// Stand-in for TextMeshPro's TextMeshProUGUI, written so that the game's code runs here; nothing is drawn.
namespace TMPro
{
    public sealed class TextMeshProUGUI : TMP_Text
    {
    }
}
