// Stand-in for TextMeshPro's FontStyles, written so that the game's code compiles here.
namespace TMPro
{
    public enum FontStyles
    {
        Normal,
        Bold,
    }
}
