using UnityEngine;

namespace Player {
    public static class WorldMarkerView {
        /// <summary>A ping name's opacity over its 4 s life: full, then fading out over the last second.</summary>
        public static float Fade(float elapsed) => Mathf.Clamp01(4f - elapsed);
    }
}
