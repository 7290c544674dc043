/*
 * Builds a screen overlay that is laid out again every LateUpdate. Each pool counter is reset to
 * zero. The frame's objectives, guest icons and pings then claim pooled UI elements in order, and
 * every pooled element past the count used is hidden. Objective markers, the tutorial note marker
 * and pings are pulled onto the screen edge by EdgePlacement when their target is off screen,
 * while guest alerts, badges and restraint bars are drawn only when their anchor is visible. Pings
 * live in a static table filled by ShowPing, one per player, and expire after four seconds of
 * unscaled time. Static helpers pick labels, alerts and badges from plain flags.
 */
using DG.Tweening;
using PurrNet;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DwarfInn
{
    /// <summary>
    /// Shows where each objective lies. A marker whose target would lie outside the image settles on
    /// the nearest edge and shows the distance there. Guests also get alert, potion and restraint
    /// icons above their heads while they are on screen, and players' pings are shown for a few seconds.
    /// </summary>
    public sealed class ObjectiveMarkersView : MonoBehaviour
    {
        /// <summary>
        /// A viewport fraction applied to both axes: on a 1920 by 1080 screen, 0.06 keeps markers
        /// about 115 pixels from the sides and 65 from the top and bottom. EdgePlacement clamps it
        /// again to at most 0.45.
        /// </summary>
        [Tooltip("Fraction of the screen kept clear at the edges when an objective is off screen.")]
        [SerializeField, Range(0f, 0.3f)] private float edgeMargin = 0.06f;

        [Tooltip("Metres above the centre of a guest's head where the alert and potion icons start.")]
        [SerializeField, Min(0f)] private float headClearance = 0.3f;

        [Tooltip("Screen pixels between that point and the icon's centre, so the gap reads the same at any distance.")]
        [SerializeField, Min(0f)] private float iconLift = 26f;

        [Tooltip("Screen pixels a potion badge moves up to stack above an alert shown at the same time.")]
        [SerializeField, Min(0f)] private float iconStack = 48f;

        [Tooltip("Cloned for each objective: a disc with a Label and a Distance child.")]
        [SerializeField] private RectTransform markerPrototype;

        [Tooltip("Cloned for each alerted guest: a disc with a Mark child reading \"!\".")]
        [SerializeField] private RectTransform alertPrototype;

        [Tooltip("Cloned for each guest under a potion: a disc with a Mark child carrying the symbol.")]
        [SerializeField] private RectTransform statusPrototype;

        [Tooltip("Height above a guest's feet for the waiting marker.")]
        [SerializeField, Min(0f)] private float waitingHeight = 2f;

        [Tooltip("Within this distance an on-screen guest's request sign is readable, so their marker stands down.")]
        [SerializeField, Min(0f)] private float signReadableDistance = 10f;

        /// <summary>
        /// PlaceMarker writes these labels into a marker's Label text and compares against the
        /// current text, so a label is written only when a pooled marker changes role.
        /// </summary>
        public const string DepositLabel = "DEPOSIT & SHOP";
        public const string ReturnLabel = "BUY & RETURN";
        public const string GuestLabel = "GUEST";
        public const string PaymentLabel = "PAYMENT";

        /// <summary>
        /// These colours tint the Mark text: the first two on alerts, the other two on potion
        /// badges and the sleep ring.
        /// </summary>
        private static readonly Color InvestigatingColor = new Color(1f, 0.85f, 0.2f, 1f);
        private static readonly Color FleeingColor = new Color(0.9f, 0.2f, 0.15f, 1f);
        private static readonly Color GenerousColor = new Color(1f, 0.83f, 0.35f, 1f);
        private static readonly Color AsleepColor = new Color(0.6f, 0.75f, 1f, 1f);

        /// <summary>
        /// One pooled objective marker. Meters caches the distance last written; it starts at -1,
        /// which a rounded distance can never equal, so the first placement always writes the
        /// Distance text.
        /// </summary>
        private sealed class Marker
        {
            public RectTransform Root;
            public TMP_Text Label;
            public TMP_Text Distance;
            public Tween Pop;
            public int Meters = -1;
        }

        /// <summary>
        /// Shared shape for three pools. Alerts use only Root, Mark and Pop. Ping markers also fill
        /// PlayerName. Badges fill SleepRing and SleepTrack, which AddBadge always creates
        /// together.
        /// </summary>
        private sealed class Alert
        {
            public RectTransform Root;
            public TMP_Text Mark;
            public TMP_Text PlayerName;
            public SleepCountdownRing SleepRing;
            public SleepCountdownRing SleepTrack;
            public Tween Pop;
        }

        private static readonly Color RestraintBarColor = new Color(0.92f, 0.28f, 0.16f, 1f);
        /// <summary>
        /// A restraint countdown built entirely in code. Fill stretches inside Root, so
        /// PlaceTimerBar changes only Fill's right anchor to show the time left.
        /// </summary>
        private sealed class TimerBar
        {
            public RectTransform Root;
            public RectTransform Fill;
            public Tween Pop;
        }

        /// <summary>
        /// Looked up once per guest by PartsOf and cached, so the component searches are not
        /// repeated each frame.
        /// </summary>
        private readonly struct GuestParts
        {
            private readonly Transform pieceHead;
            private readonly GoblinBodyVisual body;
            public readonly GuestOfferView Sign;

            public GuestParts(Transform pieceHead, GuestOfferView sign, GoblinBodyVisual body)
            {
                this.pieceHead = pieceHead;
                Sign = sign;
                this.body = body;
            }

            /// <summary>
            /// Evaluated on every read, so a body head that is assigned after caching is still
            /// picked up. Without a body head it falls back to the presentation head, which may
            /// itself be null.
            /// </summary>
            public Transform Head => body && body.Head ? body.Head : pieceHead;
        }

        /// <summary>
        /// Pools that grow but do not shrink: each entry is reused in list order, and the matching
        /// used counter says how many this frame claimed.
        /// </summary>
        private readonly System.Collections.Generic.List<Marker> markers = new System.Collections.Generic.List<Marker>();
        private readonly System.Collections.Generic.List<Alert> alerts = new System.Collections.Generic.List<Alert>();
        private readonly System.Collections.Generic.List<Alert> badges = new System.Collections.Generic.List<Alert>();
        private readonly System.Collections.Generic.List<Alert> pingMarkers = new System.Collections.Generic.List<Alert>();
        private readonly System.Collections.Generic.List<TimerBar> timerBars = new System.Collections.Generic.List<TimerBar>();
        /// <summary>
        /// Keys can be destroyed guests; PartsOf prunes those only when the table passes 64
        /// entries.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<GuestActor, GuestParts> parts = new System.Collections.Generic.Dictionary<GuestActor, GuestParts>();

        private InnDayCycle cycle;
        private ShopTrip trip;
        private ShopDoorButton innButton;
        private ShopDoorButton shopButton;
        /// <summary>
        /// Reset to zero at the start of every LateUpdate. Every Place method increments its
        /// counter when it claims an element, and the hiding loops start from that count.
        /// </summary>
        private int usedMarkers;
        private int usedAlerts;
        private int usedBadges;
        private int usedPings;
        private int usedTimerBars;
        /// <summary>
        /// Static, so ShowPing needs no instance and every view reads the same pings. Keying by
        /// player means a player's new ping replaces their old one.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<Player.NetworkPlayer, Ping> Pings = new System.Collections.Generic.Dictionary<Player.NetworkPlayer, Ping>();

        private struct Ping
        {
            public Vector3 Position;
            public Vector3 Normal;
            public Color Color;
            public float EndsAt;
            public string Name;
        }

        /// <summary>
        /// A null or destroyed source is ignored. EndsAt uses unscaled time, so pausing or slowing
        /// time does not lengthen a ping's four seconds.
        /// </summary>
        public static void ShowPing(Player.NetworkPlayer source, Vector3 position, Vector3 normal, Color color, string name)
        {
            if (!source)
            {
                return;
            }
            Pings[source] = new Ping { Position = position, Normal = normal, Color = color, Name = name, EndsAt = Time.unscaledTime + 4f };
        }

        public RectTransform MarkerPrototype => markerPrototype;
        public RectTransform AlertPrototype => alertPrototype;
        public RectTransform StatusPrototype => statusPrototype;

        /// <summary>
        /// Hides the prototypes so they only serve as templates and never appear on screen
        /// themselves.
        /// </summary>
        private void Awake()
        {
            if (markerPrototype)
            {
                markerPrototype.gameObject.SetActive(false);
            }

            if (alertPrototype)
            {
                alertPrototype.gameObject.SetActive(false);
            }

            if (statusPrototype)
            {
                statusPrototype.gameObject.SetActive(false);
            }

            if (tutorialPrototype)
            {
                tutorialPrototype.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Cloned once, lazily, by PlaceTutorial. Its single marker is handled outside the pools
        /// and the hiding loops.
        /// </summary>
        [SerializeField] private RectTransform tutorialPrototype;

        private RectTransform tutorialMarker;
        private TMP_Text tutorialTitle;

        /// <summary>
        /// The order matters: Bind finds scene objects, the counters are cleared, elements are
        /// placed, and then the loops at the end hide every pooled element this frame did not
        /// claim.
        /// </summary>
        private void LateUpdate()
        {
            Bind();

            usedMarkers = 0;
            usedAlerts = 0;
            usedBadges = 0;
            usedPings = 0;
            usedTimerBars = 0;
            // Prefers the local player's view camera and falls back to the main camera, which may
            // also be missing.
            Camera camera = Player.NetworkPlayer.LocalViewCamera ? Player.NetworkPlayer.LocalViewCamera : Camera.main;

            // Runs before the camera check because PlaceTutorial hides its own marker when there
            // is no camera.
            PlaceTutorial(camera);

            // With no camera nothing is placed, so every counter stays zero and the loops below
            // hide all pooled elements. Expired pings are not cleared until a camera exists again.
            if (camera)
            {
                if (cycle && trip)
                {
                    bool pastNoon = cycle.IsPastCleanupDeadline;
                    bool atShop = trip.IsAtShop;

                    // WallObjective allows at most one of the two door markers at a time, as its
                    // truth table shows.
                    if (innButton && WallObjective(pastNoon, atShop, shopSide: false))
                    {
                        PlaceMarker(camera, innButton.transform.position, DepositLabel);
                    }

                    if (shopButton && WallObjective(pastNoon, atShop, shopSide: true))
                    {
                        PlaceMarker(camera, shopButton.transform.position, ReturnLabel);
                    }
                }

                System.Collections.Generic.IReadOnlyList<GuestActor> guests = GuestActor.Live;
                for (int i = 0; i < guests.Count; i++)
                {
                    GuestActor guest = guests[i];
                    if (!guest || guest.IsDead)
                    {
                        continue;
                    }

                    Vector3 root = guest.transform.position;
                    // A label comes back only for a waiting guest whose offer is waiting, or for a
                    // guest awaiting payment; all other stages get no objective marker.
                    string label = GuestObjective(guest.Stage, guest.Offer && guest.Offer.IsWaiting);

                    if (label != null)
                    {
                        // The visibility test uses the fixed waiting height above the feet, not
                        // the head or sign, and the marker points at that same spot.
                        Vector3 point = root + Vector3.up * waitingHeight;
                        bool signOnScreen = IsOnScreen(camera.WorldToViewportPoint(point));
                        float distance = Vector3.Distance(camera.transform.position, point);
                        // The marker also counts toward usedMarkers only when it is actually
                        // placed, so a guest who stands down leaves the pooled marker free for the
                        // next objective.
                        if (ShowsGuestMarker(signOnScreen, distance, signReadableDistance))
                        {
                            PlaceMarker(camera, point, label);
                        }
                    }

                    // A guest without a brain has no state, and GuestAlert then returns None.
                    Actors.ActorState state = guest.Brain ? guest.Brain.ReplicatedState : null;
                    GuestAlertKind alert = GuestAlert(state is Actors.FleeState, state is Actors.InvestigateState);
                    GuestBadgeKind badge = GuestBadge(guest.IsGenerous, guest.IsDruggedReplicated, guest.GloveSleepRemaining01 > 0f);

                    Actors.ActorRestraint restraint = guest.GetComponent<Actors.ActorRestraint>();
                    // A guest without an ActorRestraint counts as unrestrained; any value above
                    // zero draws a bar.
                    float restrained = restraint ? restraint.TimedEffectRemaining01 : 0f;

                    // Skipped before PartsOf so guests with nothing to show do not add entries to
                    // the parts cache.
                    if (alert == GuestAlertKind.None && badge == GuestBadgeKind.None && restrained <= 0f)
                    {
                        continue;
                    }

                    // When neither the body nor the presentation supplies a head, a point 1.55 m
                    // above the guest's root stands in for it.
                    GuestParts guestParts = PartsOf(guest);
                    Vector3 anchor = IconAnchor(
                        guestParts.Head ? guestParts.Head.position : root + Vector3.up * 1.55f,
                        guestParts.Sign && guestParts.Sign.IsShowing,
                        guestParts.Sign ? guestParts.Sign.TopHeight : 0f,
                        headClearance);

                    if (alert != GuestAlertKind.None)
                    {
                        PlaceAlert(camera, anchor, alert);
                    }

                    if (badge != GuestBadgeKind.None)
                    {
                        // When an alert is also shown, the badge is lifted further: with the
                        // defaults it sits 26 plus 48, or 74, pixels above the anchor instead of
                        // 26.
                        PlaceBadge(camera, anchor, badge, alert != GuestAlertKind.None ? iconStack : 0f, guest.GloveSleepRemaining01);
                    }

                    if (restrained > 0f)
                    {
                        PlaceTimerBar(camera, anchor, restrained);
                    }
                }

                // Expired keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it throws.
                var expired = new System.Collections.Generic.List<Player.NetworkPlayer>();
                foreach (System.Collections.Generic.KeyValuePair<Player.NetworkPlayer, Ping> pair in Pings)
                {
                    // A destroyed player's ping is dropped as well as one whose four seconds have
                    // run out.
                    if (!pair.Key || Time.unscaledTime >= pair.Value.EndsAt)
                    {
                        expired.Add(pair.Key);
                        continue;
                    }
                    PlacePing(camera, pair.Value);
                }
                foreach (Player.NetworkPlayer k in expired)
                {
                    Pings.Remove(k);
                }
            }

            // Each loop hides leftovers rather than destroying them, so they can be claimed again
            // next frame. The activeSelf check keeps Hide from resetting elements that are already
            // hidden.
            for (int i = usedMarkers; i < markers.Count; i++)
            {
                if (markers[i].Root.gameObject.activeSelf)
                {
                    Hide(markers[i].Root, ref markers[i].Pop);
                }
            }

            for (int i = usedAlerts; i < alerts.Count; i++)
            {
                if (alerts[i].Root.gameObject.activeSelf)
                {
                    Hide(alerts[i].Root, ref alerts[i].Pop);
                }
            }

            for (int i = usedBadges; i < badges.Count; i++)
            {
                if (badges[i].Root.gameObject.activeSelf)
                {
                    Hide(badges[i].Root, ref badges[i].Pop);
                }
            }

            for (int i = usedPings; i < pingMarkers.Count; i++)
            {
                if (pingMarkers[i].Root.gameObject.activeSelf)
                {
                    Hide(pingMarkers[i].Root, ref pingMarkers[i].Pop);
                }
            }

            for (int i = usedTimerBars; i < timerBars.Count; i++)
            {
                if (timerBars[i].Root.gameObject.activeSelf)
                {
                    Hide(timerBars[i].Root, ref timerBars[i].Pop);
                }
            }
        }

        /// <summary>
        /// Drawn only when the guest's anchor is on screen, 5 pixels above it. Example: remaining
        /// 0.4 sets the fill's right anchor to 0.4, so the red fill covers the left 40 percent of
        /// the track inside its 2 pixel inset.
        /// </summary>
        private void PlaceTimerBar(Camera camera, Vector3 world, float remaining)
        {
            Vector3 viewport = camera.WorldToViewportPoint(world);
            if (!IsOnScreen(viewport))
            {
                return;
            }

            // The pool grows by one only when every existing bar is already claimed this frame.
            TimerBar bar = usedTimerBars < timerBars.Count ? timerBars[usedTimerBars] : AddTimerBar();
            usedTimerBars++;

            var anchor = new Vector2(viewport.x, viewport.y);
            bar.Root.anchorMin = anchor;
            bar.Root.anchorMax = anchor;
            bar.Root.anchoredPosition = Vector2.up * 5f;
            bar.Fill.anchorMax = new Vector2(Mathf.Clamp01(remaining), 1f);

            // The pop tween starts only when the bar becomes visible; calling Show every frame
            // would restart the grow animation.
            if (!bar.Root.gameObject.activeSelf)
            {
                Show(bar.Root, ref bar.Pop, 0f, 0.2f);
            }
        }

        private TimerBar AddTimerBar()
        {
            // A bare quad beats another prototype: this is one colour and it is never clicked at.
            var root = new GameObject("Restraint Timer", typeof(RectTransform), typeof(Image));
            root.transform.SetParent(transform, false);
            var rootRect = root.GetComponent<RectTransform>();
            // An 86 by 10 pixel dark track. The fill's anchors stretch over it with 2 pixel
            // offsets on every side.
            rootRect.sizeDelta = new Vector2(86f, 10f);
            Graphic track = root.GetComponent<Image>();
            track.color = new Color(0.04f, 0.025f, 0.02f, 0.9f);
            track.raycastTarget = false;

            var fill = new GameObject("Fill", typeof(RectTransform), typeof(Image));
            fill.transform.SetParent(rootRect, false);
            var fillRect = fill.GetComponent<RectTransform>();
            fillRect.anchorMin = Vector2.zero;
            fillRect.anchorMax = Vector2.one;
            fillRect.offsetMin = new Vector2(2f, 2f);
            fillRect.offsetMax = new Vector2(-2f, -2f);
            Graphic image = fill.GetComponent<Image>();
            image.color = RestraintBarColor;
            image.raycastTarget = false;

            var bar = new TimerBar { Root = rootRect, Fill = fillRect };
            timerBars.Add(bar);
            return bar;
        }

        /// <summary>
        /// Uses the same edge clamping as objective markers but discards the flag saying whether
        /// the point was moved.
        /// </summary>
        public static Vector2 PingAnchor(Vector3 viewport, float margin)
        {
            EdgePlacement(viewport, margin, out Vector2 anchor);
            return anchor;
        }

        /// <summary>
        /// Does nothing without an alert prototype, because ping markers are cloned from it.
        /// </summary>
        private void PlacePing(Camera camera, Ping value)
        {
            if (!alertPrototype)
            {
                return;
            }
            Alert pingMarker = usedPings < pingMarkers.Count ? pingMarkers[usedPings] : AddPingMarker();
            usedPings++;

            // Lifts the point 8 mm off the pinged surface along its normal before it is projected
            // and ray-tested.
            Vector3 pointPosition = value.Position + value.Normal.normalized * 0.008f;
            Vector3 viewport = camera.WorldToViewportPoint(pointPosition);
            Vector2 anchor = PingAnchor(viewport, edgeMargin);

            pingMarker.Root.anchorMin = anchor;
            pingMarker.Root.anchorMax = anchor;
            pingMarker.Root.anchoredPosition = Vector2.zero;

            if (pingMarker.Mark)
            {
                pingMarker.Mark.text = "?";
                pingMarker.Mark.color = Color.white;
            }

            Vector3 delta = pointPosition - camera.transform.position;
            // Casts against every layer, ignoring triggers, and stops 3.5 cm short of the point so
            // the pinged surface itself does not count as blocking it.
            bool hidden = Physics.Raycast(camera.transform.position, delta.normalized, Mathf.Max(0f, delta.magnitude - 0.035f), ~0, QueryTriggerInteraction.Ignore);
            // The "?" mark and the coloured stem are shown when the point is off screen, hidden
            // behind geometry, more than 12 m away, or seen nearly edge-on (the view ray within
            // about 12 degrees of parallel to the surface). Otherwise only the name shows.
            bool shaft = !IsOnScreen(viewport) || hidden || delta.magnitude > 12f || Mathf.Abs(Vector3.Dot(value.Normal.normalized, delta.normalized)) < 0.2f;

            if (pingMarker.Mark)
            {
                pingMarker.Mark.gameObject.SetActive(shaft);
            }

            // Found by name on every call. A clone without a Backing child simply shows no stem.
            Transform backing = pingMarker.Root.Find("Backing");
            Image stem = backing ? backing.GetComponent<Image>() : null;
            if (stem)
            {
                stem.color = value.Color;
                stem.gameObject.SetActive(shaft);
            }

            if (pingMarker.PlayerName)
            {
                // A blank or missing name is shown as PLAYER. The name colour is the ping colour
                // blended 35 percent toward white.
                pingMarker.PlayerName.text = string.IsNullOrWhiteSpace(value.Name) ? "PLAYER" : value.Name;
                pingMarker.PlayerName.color = Color.Lerp(value.Color, Color.white, 0.35f);
                // The name drops lower when the mark and stem are showing, which leaves room for
                // them.
                pingMarker.PlayerName.rectTransform.anchoredPosition = new Vector2(0f, shaft ? -38f : -24f);
                // The argument is the seconds since the ping was made: four minus the time left.
                pingMarker.PlayerName.alpha = Player.WorldMarkerView.Fade(4f - (value.EndsAt - Time.unscaledTime));
            }

            if (!pingMarker.Root.gameObject.activeSelf)
            {
                Show(pingMarker.Root, ref pingMarker.Pop, 0.3f, 0.25f);
            }
        }

        /// <summary>
        /// Clones the alert prototype and adds a name label built in code: 180 by 28 pixels,
        /// centred, bold, auto-sized between 12 and 18 points, with a dark drop shadow. It borrows
        /// the Mark text's font when the clone has a Mark child.
        /// </summary>
        private Alert AddPingMarker()
        {
            RectTransform rect = UnityProxy.Instantiate(alertPrototype, transform);
            rect.name = "Ping Objective";
            Alert pingMarker = new Alert { Root = rect, Mark = rect.Find("Mark")?.GetComponent<TMP_Text>() };
            var nameObj = new GameObject("Player Name", typeof(RectTransform), typeof(TextMeshProUGUI));
            nameObj.transform.SetParent(rect, false);
            pingMarker.PlayerName = nameObj.GetComponent<TextMeshProUGUI>();
            if (pingMarker.Mark)
            {
                pingMarker.PlayerName.font = pingMarker.Mark.font;
            }
            pingMarker.PlayerName.fontSize = 18f;
            pingMarker.PlayerName.alignment = TextAlignmentOptions.Center;
            pingMarker.PlayerName.fontStyle = FontStyles.Bold;
            pingMarker.PlayerName.richText = false;
            pingMarker.PlayerName.raycastTarget = false;
            var labelShadow = nameObj.AddComponent<Shadow>();
            labelShadow.effectColor = new Color(0f, 0f, 0f, 0.85f);
            labelShadow.effectDistance = new Vector2(1f, -1f);
            pingMarker.PlayerName.enableAutoSizing = true;
            pingMarker.PlayerName.fontSizeMin = 12f;
            pingMarker.PlayerName.fontSizeMax = 18f;
            pingMarker.PlayerName.rectTransform.anchorMin = pingMarker.PlayerName.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            pingMarker.PlayerName.rectTransform.sizeDelta = new Vector2(180f, 28f);
            pingMarkers.Add(pingMarker);
            return pingMarker;
        }

        /// <summary>
        /// Glove sleep wins over generosity, which wins over drugged sleep. Generous and
        /// glove-asleep gives Asleep; generous and drugged gives Generous; none of the three gives
        /// None.
        /// </summary>
        public static GuestBadgeKind GuestBadge(bool generous, bool deeplyAsleep, bool gloveSleep = false)
        {
            return gloveSleep ? GuestBadgeKind.Asleep : (generous ? GuestBadgeKind.Generous : (deeplyAsleep ? GuestBadgeKind.Asleep : GuestBadgeKind.None));
        }

        /// <summary>
        /// Searches include inactive children, so parts that are hidden when a guest is first seen
        /// are still found and cached.
        /// </summary>
        private GuestParts PartsOf(GuestActor guest)
        {
            if (parts.TryGetValue(guest, out GuestParts cached))
            {
                return cached;
            }

            Actors.ActorPresentation fallback = guest.GetComponentInChildren<Actors.ActorPresentation>(true);
            cached = new GuestParts(
                fallback ? fallback.Head : null,
                guest.GetComponentInChildren<GuestOfferView>(true),
                guest.GetComponent<GoblinBodyVisual>());
            // Pruning runs only when a new guest is added and more than 64 are cached. It removes
            // just the destroyed keys, so with many live guests the table can stay above 64.
            if (parts.Count > 64)
            {
                var destroyed = new System.Collections.Generic.List<GuestActor>();
                foreach (GuestActor key in parts.Keys)
                {
                    if (!key)
                    {
                        destroyed.Add(key);
                    }
                }
                foreach (GuestActor key in destroyed)
                {
                    parts.Remove(key);
                }
            }
            parts[guest] = cached;
            return cached;
        }

        /// <summary>
        /// Example: a head at y 1.6 with 0.3 clearance gives 1.9. If a showing sign's top is at
        /// 2.2, the anchor rises to 2.2; a lower sign top, or a hidden sign, leaves it at 1.9.
        /// </summary>
        public static Vector3 IconAnchor(Vector3 head, bool signShowing, float signTop, float clearance)
        {
            Vector3 anchor = head + Vector3.up * clearance;

            // A showing sign may reach higher than the head, so the icons start above it.
            if (signShowing && signTop > anchor.y)
            {
                anchor.y = signTop;
            }

            return anchor;
        }

        /// <summary>
        /// Like alerts, badges are drawn only when the anchor is on screen, lifted by iconLift plus
        /// the stack offset.
        /// </summary>
        private void PlaceBadge(Camera camera, Vector3 world, GuestBadgeKind kind, float stack, float sleepRemaining)
        {
            if (!statusPrototype)
            {
                return;
            }

            Vector3 viewport = camera.WorldToViewportPoint(world);
            if (!IsOnScreen(viewport))
            {
                return;
            }

            Alert badge = usedBadges < badges.Count ? badges[usedBadges] : AddBadge();
            usedBadges++;

            var anchor = new Vector2(viewport.x, viewport.y);
            badge.Root.anchorMin = anchor;
            badge.Root.anchorMax = anchor;
            badge.Root.anchoredPosition = Vector2.up * (iconLift + stack);

            if (badge.Mark)
            {
                // Every kind other than Generous shows the sleep symbol. The text is written only
                // when it changes, so the text mesh is not rebuilt each frame.
                string symbol = kind == GuestBadgeKind.Generous ? "$" : "z";
                if (badge.Mark.text != symbol)
                {
                    badge.Mark.text = symbol;
                }
                badge.Mark.color = kind == GuestBadgeKind.Generous ? GenerousColor : AsleepColor;
            }

            // Only a sleep with time left shows the ring, which in practice means glove sleep;
            // drugged sleep passes zero remaining and shows the symbol alone.
            bool timed = kind == GuestBadgeKind.Asleep && sleepRemaining > 0f;
            if (badge.SleepRing)
            {
                badge.SleepRing.gameObject.SetActive(timed);
                badge.SleepTrack.gameObject.SetActive(timed);
                badge.SleepRing.Remaining = sleepRemaining;
            }

            if (!badge.Root.gameObject.activeSelf)
            {
                Show(badge.Root, ref badge.Pop, 0f, 0.3f);
            }
        }

        private Alert AddBadge()
        {
            RectTransform rect = UnityProxy.Instantiate(statusPrototype, transform);
            rect.name = "Status";

            var badge = new Alert
            {
                Root = rect,
                Mark = rect.Find("Mark") ? rect.Find("Mark").GetComponent<TMP_Text>() : null,
            };

            // The sleeper's symbol keeps its place; a ring forms outside the same circle as it wakes.
            float ringSize = Mathf.Max(rect.rect.width, rect.rect.height) + 8f;
            // The track is created first, so as the earlier sibling it is drawn beneath the
            // countdown ring. Both start inactive until PlaceBadge turns them on.
            foreach (bool track in new[] { true, false })
            {
                // Example: a 48 by 48 prototype gives rings 56 pixels across, 4 pixels outside the
                // disc on every side.
                var node = new GameObject(track ? "Sleep Track" : "Sleep Countdown", typeof(RectTransform), typeof(CanvasRenderer), typeof(SleepCountdownRing));
                node.transform.SetParent(rect, false);
                var nodeRect = node.GetComponent<RectTransform>();
                nodeRect.pivot = nodeRect.anchorMin = nodeRect.anchorMax = new Vector2(0.5f, 0.5f);
                nodeRect.sizeDelta = Vector2.one * ringSize;
                var ring = node.GetComponent<SleepCountdownRing>();
                ring.color = track ? new Color(0.16f, 0.22f, 0.3f, 0.8f) : AsleepColor;
                ring.raycastTarget = false;
                node.SetActive(false);
                if (track)
                {
                    badge.SleepTrack = ring;
                }
                else
                {
                    badge.SleepRing = ring;
                }
            }

            badges.Add(badge);
            return badge;
        }

        /// <summary>
        /// Any running pop is killed before the scale is reset, so two tweens never fight over the
        /// same transform. The tween ignores time scale, and SetLink ties its life to the element's
        /// GameObject.
        /// </summary>
        private static void Show(RectTransform root, ref Tween pop, float fromScale, float seconds)
        {
            root.gameObject.SetActive(true);
            if (pop != null && pop.IsActive())
            {
                pop.Kill();
            }

            root.localScale = Vector3.one * fromScale;
            pop = root.DOScale(1f, seconds).SetEase(Ease.OutBack).SetUpdate(true).SetLink(root.gameObject);
        }

        /// <summary>
        /// Scale is reset to one so an element hidden mid-pop does not reappear shrunk.
        /// </summary>
        private static void Hide(RectTransform root, ref Tween pop)
        {
            if (pop != null && pop.IsActive())
            {
                pop.Kill();
            }

            root.localScale = Vector3.one;
            root.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scene lookups repeat on every frame until each reference is found; the button scan stops
        /// once both doors are bound. If several buttons share a side, the last one returned wins,
        /// and FindObjectsSortMode.None gives no set order.
        /// </summary>
        private void Bind()
        {
            if (!cycle)
            {
                cycle = Object.FindFirstObjectByType<InnDayCycle>();
            }

            if (!trip)
            {
                trip = Object.FindFirstObjectByType<ShopTrip>();
            }

            if (innButton && shopButton)
            {
                return;
            }

            foreach (ShopDoorButton b in Object.FindObjectsByType<ShopDoorButton>(FindObjectsSortMode.None))
            {
                if (b.ShopSide)
                {
                    shopButton = b;
                }
                else
                {
                    innButton = b;
                }
            }
        }

        /// <summary>
        /// Hidden when there is no camera, no active tutorial note, or the local user is
        /// spectating. The single marker is cloned on first use and kept afterwards.
        /// </summary>
        private void PlaceTutorial(Camera camera)
        {
            Player.NetworkPlayer local = Player.NetworkPlayer.Local;
            InnNoteTutorial tutorial = local ? local.GetComponent<InnNoteTutorial>() : null;
            Notes.ReadableNote placed = tutorial ? tutorial.ActiveNote : null;

            if (!camera || !placed || Player.NetworkSpectator.Local)
            {
                if (tutorialMarker)
                {
                    tutorialMarker.gameObject.SetActive(false);
                }

                return;
            }

            if (!tutorialMarker)
            {
                if (!tutorialPrototype)
                {
                    return;
                }

                tutorialMarker = UnityProxy.Instantiate(tutorialPrototype, transform);
                tutorialMarker.name = "Tutorial Note Marker";
                Transform labelTransform = tutorialMarker.Find("Label");
                tutorialTitle = labelTransform ? labelTransform.GetComponent<TMP_Text>() : null;
            }

            Canvas canvas = GetComponentInParent<Canvas>();
            RectTransform canvasRect = canvas ? canvas.transform as RectTransform : null;
            // Widens the margin so the note marker's own size stays inside the canvas. On a 1920
            // by 1080 canvas: 172/1920 is about 0.09 and 78/1080 is about 0.072, so the margin
            // becomes about 0.09, applied to both axes.
            float paperMargin = canvasRect ? Mathf.Max(edgeMargin, 172f / Mathf.Max(1f, canvasRect.rect.width), 78f / Mathf.Max(1f, canvasRect.rect.height)) : edgeMargin;
            EdgePlacement(camera.WorldToViewportPoint(placed.transform.position + Vector3.up * 0.2f), paperMargin, out Vector2 anchor);
            tutorialMarker.anchorMin = tutorialMarker.anchorMax = anchor;
            tutorialMarker.anchoredPosition = Vector2.zero;
            // Pulses the scale between 0.975 and 1.025, about 2.5 radians per second, on unscaled
            // time.
            tutorialMarker.localScale = Vector3.one * (1f + 0.025f * Mathf.Sin(Time.unscaledTime * 2.5f));
            if (tutorialTitle)
            {
                tutorialTitle.text = placed.Definition ? placed.Definition.Title : string.Empty;
            }
            tutorialMarker.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unlike icons, objective markers are always placed: off-screen targets are pulled to the
        /// edge, so every call claims a pooled marker.
        /// </summary>
        private void PlaceMarker(Camera camera, Vector3 world, string label)
        {
            if (!markerPrototype)
            {
                return;
            }

            Marker marker = usedMarkers < markers.Count ? markers[usedMarkers] : AddMarker();
            usedMarkers++;

            Vector3 viewport = camera.WorldToViewportPoint(world);
            EdgePlacement(viewport, edgeMargin, out Vector2 anchor);

            marker.Root.anchorMin = anchor;
            marker.Root.anchorMax = anchor;
            marker.Root.anchoredPosition = Vector2.zero;

            if (marker.Label && marker.Label.text != label)
            {
                marker.Label.text = label;
            }

            // The distance is from the camera to the target, rounded to whole metres: 12.6 m shows
            // as 13 m. The text is rebuilt only when that whole number changes.
            int meters = Mathf.RoundToInt(Vector3.Distance(camera.transform.position, world));
            if (marker.Distance && marker.Meters != meters)
            {
                marker.Meters = meters;
                marker.Distance.text = DistanceText(meters);
            }

            if (!marker.Root.gameObject.activeSelf)
            {
                Show(marker.Root, ref marker.Pop, 0.3f, 0.25f);
            }
        }

        /// <summary>
        /// Drawn only when on screen, lifted iconLift pixels above the anchor. The mark's text
        /// comes from the prototype; only its colour is set here.
        /// </summary>
        private void PlaceAlert(Camera camera, Vector3 world, GuestAlertKind kind)
        {
            if (!alertPrototype)
            {
                return;
            }

            Vector3 viewport = camera.WorldToViewportPoint(world);
            if (!IsOnScreen(viewport))
            {
                return;
            }

            Alert alert = usedAlerts < alerts.Count ? alerts[usedAlerts] : AddAlert();
            usedAlerts++;

            var anchor = new Vector2(viewport.x, viewport.y);
            alert.Root.anchorMin = anchor;
            alert.Root.anchorMax = anchor;
            alert.Root.anchoredPosition = Vector2.up * iconLift;

            if (alert.Mark)
            {
                alert.Mark.color = kind == GuestAlertKind.Fleeing ? FleeingColor : InvestigatingColor;
            }

            if (!alert.Root.gameObject.activeSelf)
            {
                Show(alert.Root, ref alert.Pop, 0f, 0.3f);
            }
        }

        private Marker AddMarker()
        {
            RectTransform rect = UnityProxy.Instantiate(markerPrototype, transform);
            rect.name = "Marker";

            // A clone without a Label or Distance child still works; PlaceMarker skips the missing
            // text.
            var marker = new Marker
            {
                Root = rect,
                Label = rect.Find("Label") ? rect.Find("Label").GetComponent<TMP_Text>() : null,
                Distance = rect.Find("Distance") ? rect.Find("Distance").GetComponent<TMP_Text>() : null,
            };

            markers.Add(marker);
            return marker;
        }

        private Alert AddAlert()
        {
            RectTransform rect = UnityProxy.Instantiate(alertPrototype, transform);
            rect.name = "Alert";

            var alert = new Alert { Root = rect, Mark = rect.Find("Mark") ? rect.Find("Mark").GetComponent<TMP_Text>() : null };
            alerts.Add(alert);
            return alert;
        }

        /// <summary>
        /// The shop-side button is the objective while at the shop. The inn-side button is the
        /// objective once past the deadline and not at the shop. Before the deadline and away from
        /// the shop, neither shows.
        /// </summary>
        public static bool WallObjective(bool pastNoon, bool atShop, bool shopSide)
        {
            return shopSide ? atShop : (pastNoon && !atShop);
        }

        /// <summary>
        /// Waiting counts only while the offer is waiting. Any other stage, or waiting without an
        /// open offer, returns null and gets no marker.
        /// </summary>
        public static string GuestObjective(GuestStage stage, bool offerWaiting)
        {
            return stage switch
            {
                GuestStage.Waiting when offerWaiting => GuestLabel,
                GuestStage.AwaitingPayment => PaymentLabel,
                _ => null,
            };
        }

        // A request sign is legible within the readable distance, so an on-screen guest that close
        // gets no marker: the marker stands down instead of adding words to the sign.
        public static bool ShowsGuestMarker(bool signOnScreen, float distance, float readableDistance)
        {
            // With readable distance 10: on screen at 8 m gives false, on screen at 12 m gives
            // true, and off screen at any distance gives true.
            return !signOnScreen || distance > readableDistance;
        }

        public static GuestAlertKind GuestAlert(bool fleeing, bool investigating)
        {
            // Fleeing wins when both states are reported.
            return fleeing ? GuestAlertKind.Fleeing : (investigating ? GuestAlertKind.Investigating : GuestAlertKind.None);
        }

        public static bool IsOnScreen(Vector3 viewport)
        {
            // z above zero means in front of the camera. The bounds are inclusive, so a point
            // exactly on the screen border counts as on screen.
            return viewport.z > 0f
                && viewport.x >= 0f && viewport.x <= 1f
                && viewport.y >= 0f && viewport.y <= 1f;
        }

        /// <summary>The on-screen spot for a viewport position: the point itself when it lies inside the
        /// margin, otherwise where the ray from the screen centre to it meets the top, bottom or side line.
        /// Returns whether it had to move.</summary>
        public static bool EdgePlacement(Vector3 viewport, float margin, out Vector2 placed)
        {
            // Capping at 0.45 keeps the edge line at least 0.05 from the centre, so the scale
            // factor below stays positive.
            margin = Mathf.Clamp(margin, 0f, 0.45f);

            // Behind the camera the projection mirrors both axes; flipping it back keeps the marker
            // on the object's side of the screen.
            bool behind = viewport.z < 0f;
            var into = new Vector2(viewport.x, viewport.y);
            if (behind)
            {
                into = Vector2.one - into;
            }

            // A point behind the camera is never returned as it is, even if its flipped position
            // falls inside the margin.
            if (!behind && into.x >= margin && into.x <= 1f - margin && into.y >= margin && into.y <= 1f - margin)
            {
                placed = into;
                return false;
            }

            const float Centre = 0.5f;
            var direction = into - new Vector2(Centre, Centre);
            // A point dead centre, for example straight behind the camera, has no direction, so it
            // is sent to the bottom edge.
            if (direction.sqrMagnitude < 1e-6f)
            {
                direction = Vector2.down;
            }

            float limit = Centre - margin;
            // Scales the centre-to-point direction until its larger axis reaches the edge line.
            // Margin 0.06 gives limit 0.44. For (1.3, 0.7) the direction is (0.8, 0.2) and the
            // scale is 0.55, so the result is (0.94, 0.61). For a point behind at (0.2, 0.3), the
            // flipped point is (0.8, 0.7), the scale is 0.44/0.3, and the result is about (0.94,
            // 0.79).
            placed = new Vector2(Centre, Centre) + direction * (limit / Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y)));
            return true;
        }

        public static string DistanceText(int meters)
        {
            // Negative input is shown as 0 m.
            return Mathf.Max(0, meters) + " m";
        }
    }
}
