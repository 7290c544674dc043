// What the inn scene would hold, built from the game's own classes, so that the example and the tests run the same scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Actors;
using DwarfInn;
using Interaction;
using Notes;
using Physical;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Build must run first: it fills the public fields below, which Step, Report and HudLines all
/// read.
/// </summary>
public sealed class InnScene
{
    /// <summary>
    /// Step turns seconds into a whole count of these frames by rounding, so 1 s gives 60 frames
    /// and 0.25 s gives 15.
    /// </summary>
    public const float FrameSeconds = 1f / 60f;
    /// <summary>
    /// Applied each frame as 20 × (1/60), about 0.33 degrees, so the deck makes a full turn every
    /// 18 s of steps.
    /// </summary>
    public const float DeckDegreesPerSecond = 20f;

    public GameObject Player;
    public PlayerMotor Motor;
    public NetworkPlayer Network;
    public InteractionController Interaction;
    public ObjectiveMarkersView View;
    public InnDayCycle Cycle;
    public ShopTrip Trip;
    public GuestActor[] Guests;
    public Rigidbody Crate;
    public Transform Deck;

    public static InnScene Build()
    {
        Engine.Clear();
        InputDriver.ReleaseAll();
        var scene = new InnScene();
        Box("Floor", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 60f));
        Box("Inn Wall", new Vector3(0f, 2f, 20f), new Vector3(30f, 4f, 1f));
        // With startHour 11.99, hoursPerSecond 0.02 and the default deadline of hour 12, Hour
        // reaches the deadline after 0.01 / 0.02 = 0.5 s. That is about 30 steps, if each step
        // gives one frame of Time.deltaTime.
        scene.Cycle = Loaded<InnDayCycle>("Day Cycle", Vector3.zero, ("startHour", 11.99f), ("hoursPerSecond", 0.02f));
        scene.Trip = new GameObject("Shop Trip", typeof(ShopTrip)).GetComponent<ShopTrip>();
        // The wall spans z 19.5 to 20.5, so this button at z 19.4 stands on the inn's face of it
        // and the next one, at z 20.6, on the far face.
        Loaded<ShopDoorButton>("Inn Door Button", new Vector3(0f, 1.5f, 19.4f), ("shopSide", false));
        Loaded<ShopDoorButton>("Shop Door Button", new Vector3(4f, 1.5f, 20.6f), ("shopSide", true));
        scene.View = BuildHud();
        scene.BuildPlayer();

        scene.Guests = new[] { Guest(new Vector3(-3f, 0f, 14f)), Guest(new Vector3(3f, 0f, 11f)), Guest(new Vector3(-1.5f, 0f, 6f)) };
        // Each guest gets a different state, and both timers start at the current Time.time. After
        // 3 s of steps, the second guest's restraint has 5 / 8 = 0.625 left and the third guest's
        // glove sleep has 3 / 6 = 0.5 left.
        scene.Guests[0].Offer.IsWaiting = true;
        scene.Guests[0].Brain.ReplicatedState = new InvestigateState();
        scene.Guests[0].IsGenerous = true;
        scene.Guests[1].Stage = GuestStage.AwaitingPayment;
        scene.Guests[1].Brain.ReplicatedState = new FleeState();
        scene.Guests[1].GetComponent<ActorRestraint>().StartTimedEffect(8f);
        scene.Guests[2].StartGloveSleep(6f);

        // A 1 m cube centred at y 0.5 rests on the floor's top face at y 0; it is the only
        // Rigidbody the scene adds.
        scene.Crate = Box("Crate", new Vector3(0f, 0.5f, 3f), Vector3.one).gameObject.AddComponent<Rigidbody>();
        scene.Crate.mass = 20f;
        BoxCollider deck = Box("Turning Deck", new Vector3(8f, 0.1f, 0f), new Vector3(4f, 0.2f, 4f));
        deck.gameObject.AddComponent<MovingPlatform>();
        scene.Deck = deck.transform;
        return scene;
    }

    // Frames of 60 a second; the deck turns as the scene's animation would turn it.
    public void Step(float seconds)
    {
        // This rounds rather than truncates, so anything under half a frame, such as 0.008 s (0.48
        // frames), runs no frame and leaves the scene unchanged.
        for (int frame = Mathf.RoundToInt(seconds / FrameSeconds); frame > 0; frame--)
        {
            Deck.Rotate(Vector3.up, DeckDegreesPerSecond * FrameSeconds, Space.World);
            Engine.Step(FrameSeconds);
        }
    }

    public string Report()
    {
        var lines = new List<string>
        {
            $"t={Time.time:F2}s position={Player.transform.position} grounded={Motor.IsGrounded} crouching={Motor.IsCrouching} speed={Motor.PlanarSpeed:F2} pitch={Motor.LookPitch:F1} emote={Network.CurrentEmote} wheel={Motor.IsEmoteWheelOpen}",
        };
        lines.AddRange(HudLines());
        return string.Join(Environment.NewLine, lines);
    }

    // One line for each HUD element the view is showing: its name, its anchor and what it shows.
    public List<string> HudLines()
    {
        var lines = new List<string>();
        // Only the view's direct children start a line; Describe folds their active descendants
        // into that line.
        foreach (Transform child in View.transform)
        {
            if (child.gameObject.activeSelf)
            {
                var parts = new List<string> { child.name, ((RectTransform)child).anchorMin.ToString() };
                Describe(child, parts);
                lines.Add(string.Join(" | ", parts));
            }
        }
        return lines;
    }

    /// <summary>
    /// Walks active descendants depth first, each parent before its children, adding a text, fill
    /// width or ring value for each node. An inactive node is skipped together with its whole
    /// subtree, while a matched node is still descended into.
    /// </summary>
    private static void Describe(Transform node, List<string> parts)
    {
        foreach (Transform child in node)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            // Text is tested first, so a text node named Fill or Sleep Countdown reports its text,
            // not a fill or ring value.
            if (child.GetComponent<TMP_Text>() is TMP_Text text)
            {
                parts.Add(text.text);
            }
            else if (child.name == "Fill")
            {
                parts.Add($"fill {((RectTransform)child).anchorMax.x:F2}");
            }
            else if (child.name == "Sleep Countdown")
            {
                parts.Add($"ring {child.GetComponent<SleepCountdownRing>().Remaining:F2}");
            }
            Describe(child, parts);
        }
    }

    private void BuildPlayer()
    {
        // The player is kept inactive so that the components added below wake and enable only at
        // the SetActive(true) at the end. By then their serialized fields and the camera are
        // already in place.
        Player = new GameObject("Player");
        Player.SetActive(false);
        Transform pivot = new GameObject("Camera Pivot").transform;
        pivot.SetParent(Player.transform, false);
        pivot.localPosition = new Vector3(0f, 1.6f, 0f);
        var camera = new GameObject("Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.transform.SetParent(pivot, false);

        var controller = Player.AddComponent<CharacterController>();
        controller.radius = 0.4f;
        controller.height = 1.8f;
        // Radius 0.4, height 1.8 and centre 0.9 make the capsule run from the player's origin up
        // to 1.8 m, so the origin is at the feet.
        controller.center = new Vector3(0f, 0.9f, 0f);
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Player", "Player.inputactions"));
        Motor = SetFields(Player.AddComponent<PlayerMotor>(), ("actions", InputActionAsset.FromJson(json)), ("cameraPivot", pivot));
        // NetworkPlayer passes markColor and playerName to ShowPing when this player marks a spot.
        Network = SetFields(Player.AddComponent<NetworkPlayer>(), ("playerName", "Brom"), ("markColor", new Color(0.3f, 0.8f, 0.4f, 1f)));
        Interaction = Player.AddComponent<InteractionController>();

        var definition = ScriptableObject.CreateInstance<NoteDefinition>();
        SetFields(definition, ("title", "Sweep before noon"));
        Player.AddComponent<InnNoteTutorial>().ActiveNote = Loaded<ReadableNote>("Tutorial Note", new Vector3(-2f, 0.8f, 5f), ("definition", definition));
        Player.SetActive(true);
    }

    private static GuestActor Guest(Vector3 position)
    {
        var guest = new GameObject("Guest", typeof(ActorBrain), typeof(ActorRestraint), typeof(GuestActor));
        guest.transform.position = position;
        Transform head = new GameObject("Head").transform;
        head.SetParent(guest.transform, false);
        head.localPosition = new Vector3(0f, 1.55f, 0f);
        var presentation = guest.AddComponent<ActorPresentation>();
        SetFields(presentation, ("head", head));
        var offer = new GameObject("Offer", typeof(GuestOfferView));
        offer.transform.SetParent(guest.transform, false);
        // At 1.9 m up, with GuestOfferView's default signHeight of 0.6, the sign's TopHeight is
        // 2.5 for a guest standing at y 0.
        offer.transform.localPosition = new Vector3(0f, 1.9f, 0f);
        return guest.GetComponent<GuestActor>();
    }

    private static ObjectiveMarkersView BuildHud()
    {
        var canvas = new GameObject("HUD", typeof(RectTransform), typeof(Canvas));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        var root = new GameObject("Objective Markers", typeof(RectTransform));
        // The root stays inactive until the view's prototype fields are set, so
        // ObjectiveMarkersView is first enabled with them in place.
        root.SetActive(false);
        var rect = (RectTransform)root.transform;
        rect.SetParent(canvas.transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        var view = SetFields(root.AddComponent<ObjectiveMarkersView>(),
            ("markerPrototype", Widget(rect, "Marker Prototype", true, "Label", "Distance")),
            ("alertPrototype", Widget(rect, "Alert Prototype", true, "Mark", "Backing")),
            ("statusPrototype", Widget(rect, "Status Prototype", true, "Mark")),
            ("tutorialPrototype", Widget(rect, "Tutorial Prototype", false, "Label")));
        rect.Find("Alert Prototype").Find("Mark").GetComponent<TMP_Text>().text = "!";
        root.SetActive(true);
        return view;
    }

    // A disc (or bare frame) with named text children; a child named Backing is an image.
    private static RectTransform Widget(RectTransform parent, string name, bool disc, params string[] children)
    {
        var widget = new GameObject(name, typeof(RectTransform), disc ? typeof(Image) : typeof(CanvasRenderer));
        var rect = (RectTransform)widget.transform;
        rect.SetParent(parent, false);
        rect.sizeDelta = new Vector2(40f, 40f);
        foreach (string child in children)
        {
            var part = new GameObject(child, typeof(RectTransform), typeof(CanvasRenderer), child == "Backing" ? typeof(Image) : typeof(TextMeshProUGUI));
            part.transform.SetParent(rect, false);
        }
        return rect;
    }

    private static BoxCollider Box(string name, Vector3 position, Vector3 size)
    {
        var box = new GameObject(name, typeof(BoxCollider));
        box.transform.position = position;
        box.GetComponent<BoxCollider>().size = size;
        return box.GetComponent<BoxCollider>();
    }

    // Built inactive with its serialized fields set first, as a scene load would set them before Awake.
    private static T Loaded<T>(string name, Vector3 position, params (string, object)[] fields) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        T component = SetFields(gameObject.AddComponent<T>(), fields);
        gameObject.SetActive(true);
        return component;
    }

    /// <summary>
    /// Sets private instance fields by name through reflection and returns the target, so calls can
    /// be chained. GetField looks only at non-public fields declared on T itself. A misspelt name,
    /// a public field or a field declared in a base class gives null and then a
    /// NullReferenceException. A value of the wrong type makes SetValue throw an ArgumentException.
    /// </summary>
    public static T SetFields<T>(T target, params (string Name, object Value)[] fields)
    {
        foreach ((string name, object value) in fields)
        {
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
        return target;
    }
}
