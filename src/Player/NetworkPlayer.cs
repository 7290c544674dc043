/*
 * Turns this player's motor input into a current emote and world pings, and keeps the owning
 * instance as the static Local. Each LateUpdate takes one emote from the motor: a new one restarts
 * the emote clock, and a cheer also asks the motor for a numbered jump. With no new emote, the
 * current one lapses once emoteSeconds have passed. A mark press casts a ray from the camera under
 * the motor's camera pivot and shows a ping at the hit.
 */
using DwarfInn;
using PurrNet;
using UnityEngine;

namespace Player {
    public sealed class NetworkPlayer : NetworkBehaviour {
        [Tooltip("Seconds an emote lasts. Longer than the cheer's takeoff, which the motor only hops on while the cheer is still current."), SerializeField, Min(0)]
        float emoteSeconds = 1.5f;
        [SerializeField, Min(0)] float markReach = 30f;
        [SerializeField] Color markColor = Color.white;
        [SerializeField] string playerName;

        PlayerMotor motor;
        float emoteStartedAt;
        uint emoteJumpRequests;

        public static NetworkPlayer Local { get; private set; }
        public static Camera LocalViewCamera
            => Local && Local.motor && Local.motor.CameraPivot ? Local.motor.CameraPivot.GetComponentInChildren<Camera>() : null;
        public bool IsDead { get; set; }
        public bool IsSleeping { get; set; }
        public PlayerEmote CurrentEmote { get; private set; }
        public float EmoteElapsed => Time.time - emoteStartedAt;

        void Awake() => motor = GetComponent<PlayerMotor>();

        void OnEnable() {
            if (!isOwner)
                return;
            Local = this;
            if (motor)
                motor.SetInputActive(true);
        }

        void OnDisable() {
            // Local is cleared only if it is still this instance, so disabling a non-local copy
            // leaves Local alone.
            if (Local == this)
                Local = null;
        }

        // LateUpdate, so the motor's Update has already read this frame's input.
        void LateUpdate() {
            if (!motor)
                return;
            PlayerEmote emote = motor.ConsumeEmote();
            if (emote != PlayerEmote.None) {
                // Set before the jump request, which subtracts EmoteElapsed from the takeoff delay.
                CurrentEmote = emote;
                emoteStartedAt = Time.time;
                if (emote == PlayerEmote.Cheer)
                    motor.RequestEmoteJump(++emoteJumpRequests);
            } else if (CurrentEmote != PlayerEmote.None && EmoteElapsed >= emoteSeconds) {
                CurrentEmote = PlayerEmote.None;
            }
            if (!motor.MarkWasPressedThisFrame)
                return;
            Camera view = motor.CameraPivot ? motor.CameraPivot.GetComponentInChildren<Camera>() : null;
            if (view && Physics.Raycast(view.transform.position, view.transform.forward, out RaycastHit hit, markReach, ~0, QueryTriggerInteraction.Ignore))
                ObjectiveMarkersView.ShowPing(this, hit.point, hit.normal, markColor, playerName);
        }
    }
}
