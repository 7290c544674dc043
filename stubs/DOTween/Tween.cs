// Stand-in for DOTween's Tween, written so that the game's code runs here: Engine.Step advances the scale tweens.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        private static readonly List<Tween> Running = new List<Tween>();
        private readonly Transform target;
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private float elapsed;
        /// <summary>
        /// The ease stays Linear unless SetEase is called, unlike DOTween, whose default ease is
        /// OutQuad.
        /// </summary>
        private Ease ease;
        private bool unscaled;
        private bool linked;
        private GameObject link;

        internal Tween(Transform target, Vector3 to, float duration)
        {
            this.target = target;
            // The start scale is read when the tween is built, whereas DOTween reads it when the
            // tween first starts updating.
            from = target.localScale;
            this.to = to;
            this.duration = duration;
            Running.Add(this);
        }

        public Tween SetEase(Ease value)
        {
            ease = value;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tween SetLink(GameObject gameObject)
        {
            linked = true;
            link = gameObject;
            return this;
        }

        public bool IsActive()
        {
            return Running.Contains(this);
        }

        public void Kill()
        {
            Running.Remove(this);
        }

        internal static void UpdateAll(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (!tween.target || (tween.linked && !tween.link))
                {
                    tween.Kill();
                    continue;
                }
                tween.elapsed += tween.unscaled ? unscaledDeltaTime : deltaTime;
                float t = tween.duration > 0f ? Mathf.Clamp01(tween.elapsed / tween.duration) : 1f;
                tween.target.localScale = tween.from + (tween.to - tween.from) * Evaluate(tween.ease, t);
                if (t >= 1f)
                {
                    tween.Kill();
                }
            }
        }

        // OutBack overshoots by the usual 1.70158 and settles on the end value.
        private static float Evaluate(Ease ease, float t)
        {
            const float Overshoot = 1.70158f;
            t -= 1f;
            return ease == Ease.OutBack ? t * t * ((Overshoot + 1f) * t + Overshoot) + 1f : t + 1f;
        }
    }
}
