// Stand-in for TextMeshPro's TMP_Text, written so that the game's code runs here; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        public TMP_FontAsset font { get; set; }

        public float fontSize { get; set; } = 36f;

        public TextAlignmentOptions alignment { get; set; }

        public FontStyles fontStyle { get; set; }

        public bool richText { get; set; } = true;

        public bool enableAutoSizing { get; set; }

        public float fontSizeMin { get; set; }

        public float fontSizeMax { get; set; }

        public float alpha
        {
            get { return color.a; }
            set { color = new UnityEngine.Color(color.r, color.g, color.b, value); }
        }
    }
}
