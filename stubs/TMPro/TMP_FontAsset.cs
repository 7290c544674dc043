// Stand-in for TextMeshPro's TMP_FontAsset, written so that the game's code runs here.
namespace TMPro
{
    public sealed class TMP_FontAsset : UnityEngine.ScriptableObject
    {
    }
}
