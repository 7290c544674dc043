// Stand-in for DOTween's Ease, written so that the game's code compiles here.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutBack,
    }
}
