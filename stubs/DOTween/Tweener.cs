// Stand-in for DOTween's Tweener, written so that the game's code runs here.
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Tweener : Tween
    {
        internal Tweener(Transform target, Vector3 to, float duration) : base(target, to, duration)
        {
        }
    }
}
