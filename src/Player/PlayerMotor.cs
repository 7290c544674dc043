using System.Collections.Generic;
using DwarfInn;
using Interaction;
using Physical;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player {
    [RequireComponent(typeof(CharacterController))]
    public sealed class PlayerMotor : MonoBehaviour {
        [SerializeField, Min(0)] private float walkSpeed = 4f;
        [SerializeField, Min(0)] private float sprintSpeed = 6f;
        [SerializeField, Min(0)] private float jumpHeight = 1.2f;
        [SerializeField, Min(0)] private float gravity = 24f;
        [SerializeField, Min(0)] private float lookSensitivity = 0.12f;
        [SerializeField, Min(0)] private float gamepadLookDegreesPerSecond = 140f;
        [SerializeField, Min(0)] private float groundAcceleration = 52f;
        [SerializeField, Min(0)] private float groundDeceleration = 68f;
        [SerializeField, Min(0)] private float reversalAcceleration = 84f;
        [SerializeField, Min(0)] private float airAcceleration = 16f;
        [SerializeField, Range(0.1f, 1f)] private float jumpReleaseMultiplier = 0.5f;
        [SerializeField, Min(1)] private float fallGravityMultiplier = 1.35f;
        [SerializeField, Min(0)] private float coyoteTime = 0.1f;
        [SerializeField, Min(0)] private float jumpBufferTime = 0.1f;
        [SerializeField, Min(0.5f)] private float standingHeight = 1.8f;
        [SerializeField, Min(0.5f)] private float crouchingHeight = 1.1f;
        [Tooltip("How far the eyes drop in a crouch. The dwarf's crouch lowers its head far less than the capsule shrinks, so the view follows the head, not the capsule."), SerializeField, Min(0)]
        private float crouchEyeDrop = 0.25f;
        [SerializeField, Min(0)] private float crouchingSpeed = 2.5f;
        [Tooltip("Newtons the player imparts to a dynamic body it walks into."), SerializeField, Min(0)] private float pushForce = 140f;
        [Tooltip("Ceiling on the horizontal speed a shove can give something, in metres per second. A safety net rather than a tuning knob: no amount of contact should ever be able to send a body out of the map. Never slows something already travelling faster."), SerializeField, Min(0)] private float maximumPushSpeed = 5f;

        // When each body was last shoved, so the tick the rigidbody is solved
        // on does not compound the same shove. Keyed by EntityId rather than
        // instance ID, which Unity does not guarantee stable.
        private readonly Dictionary<EntityId, float> lastPushFixedTime = new();

        [SerializeField] private InputActionAsset actions;
        [SerializeField] private Transform cameraPivot;

        private CharacterController controller;
        private InteractionController interactions;
        private InputActionAsset runtimeActions;
        private InputActionMap playerMap;
        private InputAction move;
        private InputAction look;
        private InputAction jump;
        private InputAction sprint;
        private InputAction crouch;
        private InputAction emoteWheel;
        private InputAction mark;
        private float verticalSpeed;
        private Vector3 planarVelocity;
        private uint lastEmoteJumpRequest;
        private float lastGroundedAt = float.NegativeInfinity;
        private float jumpPressedAt = float.NegativeInfinity;
        private float emoteJumpAt = float.NegativeInfinity;
        private float externalSpeedMultiplier = 1f;
        private bool externalInputLocked;
        private bool externalSprintAllowed = true;
        private bool externalJumpAllowed = true;
        private bool crouchRequested;
        private PlayerEmote pendingEmote;
        private Vector2 emoteWheelDirection;
        private Transform platform;
        private Vector3 platformPosition;
        private Quaternion platformRotation;
        // What the platform itself contributed to the last move, so the jump
        // that leaves it keeps that motion rather than falling away from it.
        private Vector3 platformVelocity;
        private Vector3 airbornePlatformVelocity;
        private int platformContactFrame = -1;
        [Tooltip("Frames of lost ground contact tolerated before the platform is released. One frame of isGrounded flicker used to drop the cached pose and permanently discard that frame's delta."), SerializeField, Min(1)]
        private int platformContactGrace = 4;
        private readonly Collider[] clearanceHits = new Collider[8];
        private bool inputActive;
        private Vector3 cameraPivotRest;
        private bool mountedPose;
        private bool dismountPending;
        private bool mountedControllerEnabled;
        private Vector3 mountEntryPosition;
        private Quaternion mountEntryRotation;
        private Vector3 mountEntryEye;

        public float LookPitch { get; private set; }
        public float PlanarSpeed { get; private set; }
        public Vector3 PlanarVelocity => Vector3.ProjectOnPlane(planarVelocity + airbornePlatformVelocity + (IsGrounded ? platformVelocity : Vector3.zero), Vector3.up);
        public float YawDegreesPerSecond { get; private set; }
        public bool IsGrounded => controller && controller.enabled && controller.isGrounded;
        public bool IsCrouching { get; private set; }
        public Transform CameraPivot => cameraPivot;
        /// <summary>
        /// Keeps the eye drop between 0 and the height difference of the capsule, 0.7 m with the
        /// defaults.
        /// </summary>
        public float CrouchEyeDrop => Mathf.Clamp(crouchEyeDrop, 0f, Mathf.Max(0f, standingHeight - crouchingHeight));
        public bool InputActive => inputActive;
        public bool ExternalInputLocked => externalInputLocked;
        public bool IsEmoteWheelOpen { get; private set; }
        public bool IsStabbing { get; private set; }
        public Vector2 StabDelta { get; private set; }
        public bool StabInputIsPointer { get; private set; }

        /// <summary>
        /// The magnitude of a pointer delta is the distance the finger travelled across 
        /// the device, which on a taller screen is the same travel over a larger angle.
        /// 1080 is the height the 140° drag threshold probed, so a 1080-high device 
        /// reported whole degrees straight off the wire and anything taller reported 
        /// more than it did.
        /// </summary>
        public static Vector2 NormalizePointerDelta(Vector2 delta, int pixelHeight)
            => delta * (ReferencePointerHeight / Mathf.Max(1, pixelHeight));

        public const float ReferencePointerHeight = 1080f;

        public void SetStabbing(bool value) {
            if (IsStabbing == value)
                return;
            IsStabbing = value;
            StabDelta = Vector2.zero;
            StabInputIsPointer = false;
            // Nothing remains to carry this velocity through the remainder of a
            // mount, so discard it rather than letting it fire on unmount.
            planarVelocity = Vector3.zero;
            verticalSpeed = 0f;
            // Discard the footing with the velocity: a buffered jump must not
            // fire on dismount from whatever the mount was standing on.
            platform = null;
            platformVelocity = airbornePlatformVelocity = Vector3.zero;
            jumpPressedAt = lastGroundedAt = float.NegativeInfinity;
            PlanarSpeed = YawDegreesPerSecond = 0f;
            MovementActionThisFrame = JumpedThisFrame = HasMovementIntent = false;
            if (value)
                CloseEmoteWheel(false);
        }

        public bool HasMountedPose => mountedPose;

        public void SetMountedPose(Pose seat, Pose eye) {
            if (!mountedPose) {
                // The entry pose is recorded only on the first call. Re-seating while already
                // mounted keeps the original place to return to.
                mountEntryPosition = transform.position;
                mountEntryRotation = transform.rotation;
                mountEntryEye = cameraPivot ? cameraPivot.localPosition : Vector3.zero;
                mountedControllerEnabled = controller && controller.enabled;
                mountedPose = true;
            }
            dismountPending = false;
            SetStabbing(true);
            if (controller)
                controller.enabled = false;
            transform.SetPositionAndRotation(seat.position, seat.rotation);
            if (cameraPivot) {
                cameraPivot.SetPositionAndRotation(eye.position, eye.rotation);
                LookPitch = Mathf.DeltaAngle(0f, cameraPivot.localEulerAngles.x);
            }
        }

        public void ReleaseMountedPose() {
            if (!mountedPose)
                return;
            // Ragdoll and death both reposition the capsule with Move, which
            // the released controller outside a stab ignores and which, left
            // disabled, would strand the body. Let those win.
            NetworkRagdoll ragdoll = GetComponent<NetworkRagdoll>();
            NetworkPlayer victim = GetComponent<NetworkPlayer>();
            // A ragdolled, dead or sleeping player is released at once, with no clearance search
            // and no change of position.
            if ((ragdoll && ragdoll.IsRagdolled) || (victim && (victim.IsDead || victim.IsSleeping))) {
                mountedPose = dismountPending = false;
                SetStabbing(false);
                if (cameraPivot)
                    cameraPivot.localPosition = mountEntryEye;
                if (controller)
                    controller.enabled = mountedControllerEnabled;
                return;
            }
            dismountPending = true;
            // When there is no room yet, dismountPending makes Update retry every frame until a
            // spot clears.
            TryDismount();
        }

        void TryDismount() {
            if (!controller)
                return;
            Vector3 destination = mountEntryPosition;
            bool clear = DismountClear(destination);
            // The seat is wherever the rider stood, and a host being destroyed
            // does not guarantee that is still room to return to. Search outward
            // for ground that will take the capsule rather than trapping it.
            for (int step = 0; !clear && step < 16; step++) {
                // Sixteen probes: eight at 45° steps 1.2 m out, then eight more at 2 m. Each ray
                // starts 0.4 m up and looks down 3 m.
                float angle = step * Mathf.PI / 4f, radius = step < 8 ? 1.2f : 2f;
                if (Physics.Raycast(transform.position + new Vector3(Mathf.Cos(angle) * radius, 0.4f, Mathf.Sin(angle) * radius),
                        Vector3.down, out RaycastHit hit, 3f, ~0, QueryTriggerInteraction.Ignore)
                    && hit.normal.y >= 0.7f) {
                    // Sets the feet just above the hit by the skin width plus a margin, so the
                    // overlap test does not count the floor itself.
                    destination = hit.point + Vector3.up * (controller.skinWidth + 0.02f);
                    clear = DismountClear(destination);
                }
            }
            if (!clear)
                return; // hold the mount rather than shove the capsule into the seat
            transform.SetPositionAndRotation(destination, mountEntryRotation);
            if (cameraPivot)
                cameraPivot.localPosition = mountEntryEye;
            SetLookPitch(0f);
            mountedPose = dismountPending = false;
            SetStabbing(false);
            // Restores whatever enabled state the controller had when the mount began, not simply
            // "enabled".
            controller.enabled = mountedControllerEnabled;
        }

        /// <summary>A capsule at the supplied feet position, overlap-tested for blockers.</summary>
        bool DismountClear(Vector3 position) {
            float radius = controller.radius;
            Vector3 centre = position + transform.rotation * controller.center;
            float half = Mathf.Max(0, controller.height * 0.5f - radius);
            Vector3 top = centre + Vector3.up * half, bottom = centre - Vector3.up * half;
            // The overlap radius is shrunk by the skin width, and the player's own child colliders
            // are ignored, so touching surfaces and the body itself do not block the exit.
            foreach (Collider candidate in Physics.OverlapCapsule(top, bottom, Mathf.Max(0.01f, radius - controller.skinWidth),
                         ~0, QueryTriggerInteraction.Ignore)) {
                if (candidate && !candidate.transform.IsChildOf(transform))
                    return false;
            }
            return true;
        }

        public void SetLookPitch(float pitch) {
            LookPitch = Mathf.Clamp(pitch, -85f, 85f);
            if (cameraPivot)
                cameraPivot.localRotation = Quaternion.Euler(LookPitch, 0f, 0f);
        }

        public Vector2 EmoteWheelDirection => emoteWheelDirection;
        public PlayerEmote HighlightedEmote => PlayerEmotes.FromDirection(emoteWheelDirection);
        public bool HasMovementIntent { get; private set; }
        public bool MovementActionThisFrame { get; private set; }
        public bool MarkWasPressedThisFrame { get; private set; }
        public bool JumpedThisFrame { get; private set; }
        public bool CanEmoteJump
            => inputActive && controller && controller.enabled && controller.isGrounded
               && !externalInputLocked && externalJumpAllowed && !mountedPose && !IsStabbing;

        public void RequestEmoteJump(uint requestId) {
            // Id 0 and a repeat of the last id are ignored, so a re-sent request fires only one
            // hop.
            if (requestId == 0 || requestId == lastEmoteJumpRequest || !CanEmoteJump)
                return;
            lastEmoteJumpRequest = requestId;
            // The synchronized pose reaches takeoff at its tell. Map the request
            // into the remote player's current pose rather than starting it from zero.
            RigClipAnimator visual = GetComponentInChildren<RigClipAnimator>(true);
            NetworkPlayer network = GetComponent<NetworkPlayer>();
            // Time left until takeoff in the shared clip, or 0.6 s when no animator is found,
            // minus how far the emote has already played. This is never negative.
            emoteJumpAt = Time.time + Mathf.Max(0f, (visual ? visual.JoyfulJumpTakeoffSeconds : 0.6f)
                - (network ? network.EmoteElapsed : 0f));
        }

        void Awake() {
            controller = GetComponent<CharacterController>();
            InitializeActions();
            cameraPivotRest = cameraPivot ? cameraPivot.localPosition : Vector3.zero;
        }

        void InitializeActions() {
            if (runtimeActions || !actions)
                return;
            // PurrNet copies replicate a missing asset dependency as a live default
            // asset whose actions are enabled, which starts player-controlled walking.
            runtimeActions = Object.Instantiate(actions);
            runtimeActions.name = actions.name + " (Player Runtime)";
            playerMap = runtimeActions.FindActionMap("Player", true);
            move = playerMap.FindAction("Move", true);
            look = playerMap.FindAction("Look", true);
            jump = playerMap.FindAction("Jump", true);
            sprint = playerMap.FindAction("Sprint", true);
            crouch = playerMap.FindAction("Crouch", true);
            emoteWheel = playerMap.FindAction("EmoteWheel", true);
            mark = playerMap.FindAction("Mark", true);
        }

        public float MouseLookSensitivity => lookSensitivity;
        public float GamepadLookSensitivity => gamepadLookDegreesPerSecond;

        public InputAction GetAction(string actionName) {
            InitializeActions();
            return playerMap?.FindAction(actionName, true);
        }

        public void SetInputActive(bool active) {
            if (inputActive == active)
                return;
            InitializeActions();
            if (playerMap == null)
                return;
            inputActive = active;
            if (active) {
                playerMap.Enable();
            } else {
                crouchRequested = false;
                emoteJumpAt = float.NegativeInfinity;
                playerMap.Disable();
            }
        }

        public void SetExternalConstraints(float speedMultiplier, bool inputLocked,
                                           bool sprintAllowed = true, bool jumpAllowed = true) {
            // The speed multiplier can only slow the player, never speed it up. Locking also stops
            // current motion at once.
            externalSpeedMultiplier = Mathf.Clamp(speedMultiplier, 0f, 1f);
            externalInputLocked = inputLocked;
            externalSprintAllowed = sprintAllowed;
            externalJumpAllowed = jumpAllowed;
            if (inputLocked)
                planarVelocity = Vector3.zero;
            if (inputLocked)
                CloseEmoteWheel(false);
        }

        void OnDisable() {
            ReleaseMountedPose();
            if (inputActive)
                SetInputActive(false);
        }

        void OnDestroy() {
            // Destroy is deferred during play. Outside play only DestroyImmediate frees the copy.
            if (!runtimeActions)
                return;
            if (Application.isPlaying)
                Object.Destroy(runtimeActions);
            else
                Object.DestroyImmediate(runtimeActions);
        }

        void Update() {
            MarkWasPressedThisFrame = false;
            JumpedThisFrame = false;
            // Retried before the mounted branch, so a clear dismount releases the player on the
            // same frame.
            if (dismountPending)
                TryDismount();
            if (mountedPose || IsStabbing) {
                bool pointer;
                if (inputActive && !externalInputLocked && look != null)
                    StabDelta = ReadLookInput(out pointer);
                else {
                    StabDelta = Vector2.zero;
                    pointer = false;
                }
                StabInputIsPointer = pointer;
                return;
            }
            // Scheduled emote jumps are dropped while input or the controller is off, so they
            // cannot fire later.
            if (!inputActive || !controller.enabled) {
                emoteJumpAt = float.NegativeInfinity;
                return;
            }

            bool wasGrounded = controller.isGrounded;
            ApplyPlatformDelta(wasGrounded);
            if (!externalInputLocked && IsStabbing) {
                StabDelta = ReadLookInput(out bool pointer);
                StabInputIsPointer = pointer;
            } else if (!externalInputLocked) {
                UpdateEmoteWheel();
                if (!IsEmoteWheelOpen)
                    Look();
            } else {
                CloseEmoteWheel(false);
            }

            if (wasGrounded)
                lastGroundedAt = Time.time;
            if (!externalInputLocked && !IsStabbing && externalJumpAllowed && jump.WasPressedThisFrame())
                jumpPressedAt = Time.time;

            // A scheduled emote jump fires at most once. It is cleared whether or not the player
            // could jump when the moment came.
            if (emoteJumpAt > 0f && Time.time >= emoteJumpAt) {
                if (CanEmoteJump) {
                    // Cheer carries no intent of its own; the buffer supplies it
                    // so the existing grounded-takeoff arithmetic produces the hop.
                    NetworkPlayer network = GetComponent<NetworkPlayer>();
                    if (network != null && network.CurrentEmote == PlayerEmote.Cheer)
                        jumpPressedAt = Time.time;
                }
                emoteJumpAt = float.NegativeInfinity;
            }
            crouchRequested = !externalInputLocked && crouch.IsPressed();
            // The capsule stays crouched while it is still short and no standing capsule fits,
            // even after the key is let go, so it cannot stand up into a ceiling.
            IsCrouching = crouchRequested || controller.height < standingHeight - 0.01f && !CanStand();

            Vector2 input = externalInputLocked || IsStabbing ? Vector2.zero : move.ReadValue<Vector2>();
            HasMovementIntent = input.sqrMagnitude > 0.01f;
            MovementActionThisFrame = HasMovementIntent || (!externalInputLocked && (jump.WasPressedThisFrame()
                || crouch.WasPressedThisFrame() || sprint.WasPressedThisFrame()));
            MarkWasPressedThisFrame = !externalInputLocked && !IsEmoteWheelOpen && mark.WasPressedThisFrame();
            float speed = (IsCrouching ? crouchingSpeed : externalSprintAllowed && sprint.IsPressed() ? sprintSpeed : walkSpeed) * externalSpeedMultiplier;
            Vector3 desired = transform.right * input.x + transform.forward * input.y;
            // Diagonal stick or keys are capped to unit length, so moving diagonally is no faster
            // than moving straight.
            if (desired.sqrMagnitude > 1f)
                desired.Normalize();
            desired *= speed;

            bool reversing = desired.sqrMagnitude > 0.001f && planarVelocity.sqrMagnitude > 0.001f
                             && Vector3.Dot(planarVelocity.normalized, desired.normalized) < 0.25f;
            bool accelerating = desired.sqrMagnitude > planarVelocity.sqrMagnitude;
            float groundedRate = reversing ? reversalAcceleration : accelerating ? groundAcceleration : groundDeceleration;
            float acceleration = wasGrounded ? groundedRate : airAcceleration;
            planarVelocity = Vector3.MoveTowards(planarVelocity, desired, acceleration * Time.deltaTime);
            PlanarSpeed = planarVelocity.magnitude;

            bool takesOff = Time.time - jumpPressedAt <= jumpBufferTime
                            && Time.time - lastGroundedAt <= coyoteTime;
            Vector3 retainedPlatformVelocity = Vector3.zero;
            JumpedThisFrame = takesOff;
            if (takesOff) {
                retainedPlatformVelocity = platformVelocity;
                // The platform's own motion is read before the move and applied after it, so the
                // jump keeps the deck's speed from the frame it left.
                jumpPressedAt = lastGroundedAt = float.NegativeInfinity;
                verticalSpeed = Mathf.Sqrt(2f * gravity * jumpHeight);
            } else if (wasGrounded) {
                airbornePlatformVelocity = Vector3.zero;
                if (verticalSpeed < 0f) verticalSpeed = -2f;
            }
            // Both timers are cleared so one press can launch only one jump, even while the buffer
            // and coyote windows still overlap.
            if (!externalInputLocked && externalJumpAllowed && jump.WasReleasedThisFrame() && verticalSpeed > 0f)
                verticalSpeed *= jumpReleaseMultiplier;

            float delta = takesOff ? (verticalSpeed - 0.5f * gravity * Time.deltaTime) * Time.deltaTime : 0f;
            // On the takeoff frame the rise is the exact constant-gravity distance, v·dt − ½g·dt²,
            // taken before gravity is applied below. The first step then lands on the intended arc
            // instead of overshooting it.
            verticalSpeed -= gravity * (verticalSpeed < 0f ? fallGravityMultiplier : 1f) * Time.deltaTime;
            Vector3 carried = wasGrounded ? Vector3.zero : airbornePlatformVelocity;
            // Only when airborne is the platform's last motion added. On the ground the deck
            // already carried the capsule in ApplyPlatformDelta.
            float deltaY = takesOff ? delta : verticalSpeed * Time.deltaTime;
            controller.Move((planarVelocity + carried) * Time.deltaTime + Vector3.up * deltaY);
            if (takesOff)
                airbornePlatformVelocity = retainedPlatformVelocity;

            float targetHeight = IsCrouching ? crouchingHeight : standingHeight;
            controller.height = Mathf.MoveTowards(controller.height, targetHeight, Time.deltaTime * 5f);
            Vector3 centre = controller.center;
            // Keeps the bottom of the capsule at the transform's origin while the height changes,
            // so crouching shrinks it from the top.
            centre.y = controller.height * 0.5f;
            controller.center = centre;
            if (cameraPivot) {
                // Scaled over the motor's own capsule range, since that is what
                // this object solves with. The mount's hull has nothing to do
                // with it, and reaching for it here is what desynced the eyes.
                float range = Mathf.Max(0.0001f, standingHeight - crouchingHeight);
                // Zero at standing height, reaching −CrouchEyeDrop at full crouch. With the
                // defaults a 1.1 m capsule gives (1.1 − 1.8)/0.7 · 0.25 = −0.25 m.
                float drop = (controller.height - standingHeight) / range * CrouchEyeDrop;
                Vector3 target = cameraPivotRest + Vector3.up * drop;
                // Eases the eye toward its target height. At 60 fps it moves about 21% of the
                // remaining gap each frame.
                cameraPivot.localPosition = Vector3.Lerp(cameraPivot.localPosition, target, 1f - Mathf.Exp(-14f * Time.deltaTime));
            }
        }

        void UpdateEmoteWheel() {
            if (emoteWheel.WasPressedThisFrame()) {
                IsEmoteWheelOpen = true;
                emoteWheelDirection = Vector2.zero;
            }
            if (!IsEmoteWheelOpen)
                return;
            Vector2 delta = ReadLookInput(out bool pointer);
            if (pointer)
                emoteWheelDirection = Vector2.ClampMagnitude(emoteWheelDirection + delta * 0.015f, 1f);
            else if (delta.sqrMagnitude > 0.04f)
                emoteWheelDirection = Vector2.ClampMagnitude(delta, 1f);
            if (emoteWheel.WasReleasedThisFrame())
                CloseEmoteWheel(true);
        }

        void CloseEmoteWheel(bool commit) {
            if (!IsEmoteWheelOpen)
                return;
            if (commit)
                pendingEmote = PlayerEmotes.FromDirection(emoteWheelDirection);
            IsEmoteWheelOpen = false;
            emoteWheelDirection = Vector2.zero;
        }

        void Look() {
            Vector2 delta = ReadLookInput(out bool pointer);
            // Pointer deltas are already a per-frame distance. Stick values are rates, so they are
            // multiplied by deltaTime.
            Vector2 angles = pointer ? delta * lookSensitivity : delta * gamepadLookDegreesPerSecond * Time.deltaTime;
            transform.Rotate(Vector3.up, angles.x);
            float yawRate = Time.deltaTime > 0f ? angles.x / Time.deltaTime : 0f;
            // Frame-rate-independent smoothing of the yaw rate. At 60 fps each frame moves about
            // 34% of the way toward the new reading.
            YawDegreesPerSecond = Mathf.Lerp(YawDegreesPerSecond, yawRate, 1f - Mathf.Exp(-25f * Time.deltaTime));
            LookPitch = Mathf.Clamp(LookPitch - angles.y, -85f, 85f);
            cameraPivot.localRotation = Quaternion.Euler(LookPitch, 0f, 0f);
        }

        Vector2 ReadLookInput(out bool pointer) {
            pointer = look?.activeControl?.device is Pointer;
            Vector2 raw = look != null ? look.ReadValue<Vector2>() : Vector2.zero;
            return pointer ? NormalizePointerDelta(raw, Screen.height) : raw;
        }

        /// <summary>
        /// Shove a dynamic rigidbody the player walks into. The capsule is kinematic, so it
        /// would otherwise move it a centimetre a second at best and then not at all, or
        /// launch it on the first frame of contact if they meet head-on.
        /// </summary>
        void PushHitBody(ControllerColliderHit hit) {
            // A hit on the ground, the host, or a static wall lands here as often as anything,
            // and this fires every frame a body is touched.
            Rigidbody body = hit.collider ? hit.collider.attachedRigidbody : null;
            if (!body)
                return;
            // What this hand is carrying is driving its joint at very high gain
            // to hold it level, so friction with it stood the palm on an edge.
            if (IsOwnHeldItem(hit.collider))
                return;
            // moveDirection is the requested direction even when a wall or the ground stopped
            // the controller, so it is what pressing against a body looks like.
            Vector3 direction = new Vector3(hit.moveDirection.x, 0f, hit.moveDirection.z);
            if (direction.sqrMagnitude < 0.0001f)
                return;
            direction.Normalize();
            // Moving away from the surface rather than into it is no shove.
            if (Vector3.Dot(direction, new Vector3(hit.normal.x, 0f, hit.normal.z)) > 0f)
                return;
            if (!interactions)
                interactions = GetComponent<InteractionController>();
            // When the interaction controller takes the request, the host applies it, so it is not
            // also pushed directly here.
            if (interactions && interactions.TryRequestPush(body, hit.point))
                return;
            ServerPushBody(body, hit.point, direction);
        }

        /// <summary>Whether a contact point is close enough to what the owned capsule physically holds to trust as its hand.</summary>
        internal bool IsPushPointReachable(Vector3 point, float maximumError)
            => controller && controller.enabled && (controller.bounds.ClosestPoint(point) - point).sqrMagnitude
                <= maximumError * maximumError;

        /// <summary>The host's authoritative side of a verified shove.</summary>
        internal void ServerPushBody(Rigidbody body, Vector3 point, Vector3 direction,
                                     float sourceContactSpeed = -1f, float forceMultiplier = 1f, float speedMultiplier = 1f) {
            if (!body || body.isKinematic)
                return;
            // Keyed by EntityId rather than instance ID, which Unity does not guarantee stable,
            // and held on a field rather than static: domain reload is disabled, where a static
            // would linger.
            EntityId id = body.GetEntityId();
            // A body is shoved at most once per fixed step. Several controller hits between two
            // physics steps would otherwise stack force the solver applies in one go.
            if (lastPushFixedTime.TryGetValue(id, out float last) && last >= Time.fixedTime)
                return;
            lastPushFixedTime[id] = Time.fixedTime;
            // History is pruned only once it holds more than 64 bodies, and then only entries
            // untouched for over a second are removed.
            if (lastPushFixedTime.Count > 64)
                PrunePushHistory();
            direction = Planar(direction).normalized;
            // After normalizing, a purely vertical direction becomes zero and is rejected here.
            if (direction.sqrMagnitude < 0.5f)
                return;
            float sourceProjection = sourceContactSpeed >= 0f ? sourceContactSpeed : Mathf.Max(0f, Vector3.Dot(PlanarVelocity, direction));
            // The shove aims to match the mover's own speed along the push direction, never above
            // maximumPushSpeed. A negative sourceContactSpeed means "use this player's velocity".
            float targetProjection = Mathf.Min(maximumPushSpeed, sourceProjection * Mathf.Max(0f, speedMultiplier));
            Vector3 current = Planar(body.linearVelocity);
            float currentSpeed = current.magnitude;
            float currentProjection = Vector3.Dot(current, direction);
            // A body already moving that fast or faster along the direction gets no push.
            if (targetProjection <= currentProjection)
                return;
            // Continuous contacts are elastic enough at high approach speed to rebound each fixed
            // step; matching the mover's own velocity keeps a tint body intact.
            float requiredForce = (targetProjection - currentProjection) * Mathf.Max(0.01f, body.mass)
                / Mathf.Max(0.0001f, Time.fixedDeltaTime);
            float force = Mathf.Min(pushForce * Mathf.Max(0f, forceMultiplier), requiredForce);
            // At the contact rather than the body's centre, so a shove can tip a tower
            // as well as slide it.
            body.AddForceAtPosition(direction * force, point, ForceMode.Force);
            // The ceiling is the larger of the target and the body's speed before the shove, so a
            // body already going faster is never slowed.
            ClampPushedSpeed(body, Mathf.Max(targetProjection, currentSpeed));
        }

        static Vector3 Planar(Vector3 value) => new(value.x, 0f, value.z);

        static void ClampPushedSpeed(Rigidbody body, float ceiling) {
            if (ceiling <= 0f)
                return;
            // Only the horizontal part is scaled, so falling or bouncing bodies keep their
            // vertical speed.
            Vector3 velocity = body.linearVelocity, planar = Planar(velocity);
            if (planar.sqrMagnitude <= ceiling * ceiling)
                return;
            planar = planar.normalized * ceiling;
            body.linearVelocity = new Vector3(planar.x, velocity.y, planar.z);
        }

        void PrunePushHistory() {
            List<EntityId> stale = new();
            foreach (KeyValuePair<EntityId, float> pair in lastPushFixedTime) {
                if (pair.Value < Time.fixedTime - 1f)
                    stale.Add(pair.Key);
            }
            foreach (EntityId id in stale)
                lastPushFixedTime.Remove(id);
        }

        /// <summary>
        /// Whether an upright capsule of the standing size fits at our current position.
        /// Slack matching the controller skin, so that emerging from a crouch under a
        /// ceiling we only just fitted under does not read as an overlap and stick us there.
        /// </summary>
        bool CanStand() {
            // A 5% thinner probe, so walls the capsule already brushes do not stop it from
            // standing.
            float radius = Mathf.Max(0.01f, controller.radius * 0.95f);
            Vector3 centre = transform.TransformPoint(new Vector3(controller.center.x,
                standingHeight * 0.5f, controller.center.z));
            float half = Mathf.Max(0f, standingHeight * 0.5f - radius);
            int found = Physics.OverlapCapsuleNonAlloc(centre + Vector3.up * half, centre - Vector3.up * half, radius,
                clearanceHits, StainSurface.WithoutStains(-1), QueryTriggerInteraction.Ignore);
            for (int i = 0; i < found; i++) {
                Collider hit = clearanceHits[i];
                if (hit && !hit.transform.IsChildOf(transform) && !IsOwnHeldItem(hit))
                    return false;
            }
            return true;
        }

        /// <summary>True for the item this player's own hand is carrying, at any stage of that life.</summary>
        bool IsOwnHeldItem(Collider candidate) {
            if (!interactions)
                interactions = GetComponent<InteractionController>();
            if (!interactions)
                return false;
            // IsHeldBy reads the replicated OwnerInteraction, which survives the
            // physical grip being dropped but the item not yet despawned.
            PhysicalItem item = candidate.GetComponentInParent<PhysicalItem>();
            return item && item.IsHeldBy(interactions);
        }

        void OnControllerColliderHit(ControllerColliderHit hit) {
            PushHitBody(hit);
            // A wall's normal is horizontal; only a surface underfoot can carry us.
            if (hit.normal.y < 0.5f)
                return;
            MovingPlatform contact = hit.collider.GetComponentInParent<MovingPlatform>();
            if (!contact)
                return;
            if (platform != contact.transform) {
                // The pose is captured only when the platform changes. Re-capturing on every
                // contact would drop the delta since the last applied frame.
                platform = contact.transform;
                platform.GetPositionAndRotation(out platformPosition, out platformRotation);
            }
            platformContactFrame = Time.frameCount;
        }

        void ApplyPlatformDelta(bool grounded) {
            if (!grounded) {
                // A frame off the ground within the grace keeps the deck and its pose, so the next
                // grounded frame carries the whole delta.
                if (Time.frameCount - platformContactFrame > platformContactGrace)
                    platform = null;
                return;
            }
            // The capsule must still be standing on what was last observed, and contact
            // must have been seen within the grace. Otherwise a sideways nudge off the
            // deck would keep being carried, and a single lost frame used to drop the pose
            // and discard that frame's whole delta as a free slingshot.
            bool stale = !platform || Time.frameCount - platformContactFrame > platformContactGrace;
            if (stale) {
                platform = null;
                platformVelocity = Vector3.zero;
                return;
            }
            platform.GetPositionAndRotation(out Vector3 currentPosition, out Quaternion currentRotation);
            Quaternion rotationDelta = currentRotation * Quaternion.Inverse(platformRotation);
            // Rotates the player's offset from the platform's old pivot by the platform's rotation
            // since the last frame, then adds the pivot's translation. A player standing 2 m from
            // the centre of a deck that turns 90° is carried along the arc, not just shifted.
            Vector3 movement = currentPosition + rotationDelta * (transform.position - platformPosition) - transform.position;
            // Kept as a velocity so a jump can inherit it. A zero deltaTime yields zero rather
            // than dividing by it.
            platformVelocity = Time.deltaTime > 0f ? movement / Time.deltaTime : Vector3.zero;
            controller.Move(movement);
            // Only the yaw is passed on. The capsule stays upright when the deck tilts.
            float yaw = rotationDelta.eulerAngles.y;
            if (!Mathf.Approximately(yaw, 0f))
                transform.Rotate(Vector3.up, yaw, Space.World);
            platformPosition = currentPosition;
            // The pose is cached after every applied frame, so each frame's delta is counted
            // exactly once.
            platformRotation = currentRotation;
        }

        public PlayerEmote ConsumeEmote() {
            PlayerEmote emote = pendingEmote;
            pendingEmote = PlayerEmote.None;
            return emote;
        }
    }
}
