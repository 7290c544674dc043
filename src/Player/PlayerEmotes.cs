using UnityEngine;

namespace Player {
    public static class PlayerEmotes {
        // Releasing the wheel near its centre picks nothing.
        public static PlayerEmote FromDirection(Vector2 direction)
            => direction.sqrMagnitude < 0.25f ? PlayerEmote.None : PlayerEmote.Cheer;
    }
}
