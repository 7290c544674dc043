using UnityEngine;
using UnityEngine.UI;

namespace DwarfInn
{
    /// <summary>A band just inside the rect, drawn over the remaining fraction clockwise from the top.</summary>
    public sealed class SleepCountdownRing : Graphic
    {
        [SerializeField, Min(0f)] private float thickness = 4f;

        private float remaining = 1f;

        public float Remaining
        {
            get => remaining;
            set
            {
                value = Mathf.Clamp01(value);
                if (value == remaining)
                {
                    return;
                }
                remaining = value;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (remaining <= 0f)
            {
                return;
            }

            Rect rect = rectTransform.rect;
            var centre = new Vector3(rect.center.x, rect.center.y, 0f);
            float outer = Mathf.Min(rect.width, rect.height) * 0.5f;
            float inner = Mathf.Max(0f, outer - thickness);
            // Up to 64 segments for the full circle, which reads as round at badge sizes.
            int segments = Mathf.Max(1, Mathf.CeilToInt(remaining * 64f));
            for (int i = 0; i <= segments; i++)
            {
                // Measured from straight up towards +x, so the arc runs clockwise.
                float angle = 2f * Mathf.PI * remaining * i / segments;
                var direction = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0f);
                vh.AddVert(centre + direction * outer, color, Vector2.zero);
                vh.AddVert(centre + direction * inner, color, Vector2.zero);
                if (i > 0)
                {
                    int first = vh.currentVertCount - 4;
                    vh.AddTriangle(first, first + 2, first + 3);
                    vh.AddTriangle(first, first + 3, first + 1);
                }
            }
        }
    }
}
