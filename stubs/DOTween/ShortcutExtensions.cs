// Stand-in for DOTween's ShortcutExtensions, written so that the game's code runs here.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, Vector3.one * endValue, duration);
        }
    }
}
