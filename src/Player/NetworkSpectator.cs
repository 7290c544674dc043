/*
 * Keeps the owning spectator as the static Local, set on enable and cleared on disable only if it
 * is still this one.
 */
using PurrNet;

namespace Player {
    public sealed class NetworkSpectator : NetworkBehaviour {
        public static NetworkSpectator Local { get; private set; }

        void OnEnable() {
            if (isOwner)
                Local = this;
        }

        void OnDisable() {
            if (Local == this)
                Local = null;
        }
    }
}
