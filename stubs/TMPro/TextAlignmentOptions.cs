// Stand-in for TextMeshPro's TextAlignmentOptions, written so that the game's code compiles here.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center,
    }
}
