/*
 * Tests that drive the player motor through simulated keyboard, mouse and gamepad input and then
 * check its speed, height, pitch and pose. InputDriver.Set holds a control until ReleaseAll, while
 * Drive.Hold presses controls for a given time. Expected values are built from
 * InnScene.FrameSeconds so that frame-count checks stay exact. The tests cover walking limits,
 * jumps with buffering and coyote time, crouching, looking, emotes, pings, mounting, pushing the
 * crate and riding the turning deck.
 */
using DwarfInn;
using Player;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The player's motor read from the Player input actions each Update.
public class PlayerMotorTests
{
    /// <summary>
    /// This binding path is shared by every test that walks forward.
    /// </summary>
    private const string Forward = "<Keyboard>/w";

    [Fact]
    public void WalkingSprintingAndExternalConstraints()
    {
        InnScene scene = InnScene.Build();
        // The crate is moved behind the player at z = −10 so that walking forward meets nothing.
        scene.Crate.transform.position = new Vector3(0f, 0.5f, -10f);
        scene.Step(0.1f);
        Drive.Hold(scene, 0.05f, Forward);
        // After 0.05 s of holding forward the player is still accelerating, between 2.5 and 3.5,
        // below the walking speed of 4 reached later.
        Assert.InRange(scene.Motor.PlanarSpeed, 2.5f, 3.5f);
        Drive.Hold(scene, 0.5f, Forward);
        // Reversing brakes harder than letting go would.
        Drive.Hold(scene, 2 * InnScene.FrameSeconds, "<Keyboard>/s");
        // Two frames of reverse from a walking speed of 4 take away 84 per second for each frame,
        // which is faster than coasting to a stop.
        Assert.Equal(4f - 84f * 2f * InnScene.FrameSeconds, scene.Motor.PlanarSpeed, 2);
        Drive.Hold(scene, 0.5f, Forward, "<Keyboard>/d");
        // Walking diagonally still gives a planar speed of 4, so the forward and strafe inputs do
        // not add up to more.
        Assert.Equal(4f, scene.Motor.PlanarSpeed, 3);
        Drive.Hold(scene, 0.5f, Forward, "<Keyboard>/leftShift");
        Assert.Equal(6f, scene.Motor.PlanarSpeed, 3);
        // A speed scale of 0.5 with sprint not allowed turns the sprint attempt into 0.5 × 4 = 2.
        scene.Motor.SetExternalConstraints(0.5f, false, sprintAllowed: false);
        Drive.Hold(scene, 0.5f, Forward, "<Keyboard>/leftShift");
        Assert.Equal(2f, scene.Motor.PlanarSpeed, 3);
        // With the second argument true, the motor is expected to stay at zero speed even with
        // forward held.
        scene.Motor.SetExternalConstraints(1f, true);
        Drive.Hold(scene, 0.5f, Forward);
        Assert.Equal(0f, scene.Motor.PlanarSpeed);
    }

    [Fact]
    public void JumpLeavesTheFloorAndLands()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        Drive.Hold(scene, 0.3f, "<Keyboard>/space");
        Assert.False(scene.Motor.IsGrounded);
        // Holding jump for 0.3 s leaves the player airborne, between 1 and 1.25 above the floor.
        Assert.InRange(scene.Player.transform.position.y, 1f, 1.25f);
        // A press just before landing is buffered and takes off on touchdown.
        while (scene.Player.transform.position.y > 0.4f)
        {
            scene.Step(InnScene.FrameSeconds);
        }
        // One frame of press while falling below 0.4 is too early to jump, yet 0.15 s later the
        // player is above 0.3 again, so the press was held over until touchdown.
        Drive.Hold(scene, InnScene.FrameSeconds, "<Keyboard>/space");
        scene.Step(0.15f);
        Assert.True(scene.Player.transform.position.y > 0.3f);
        scene.Step(1f);
        // A tap is let go at once, which cuts the rise short.
        Drive.Hold(scene, InnScene.FrameSeconds, "<Keyboard>/space");
        scene.Step(0.2f);
        // A single-frame tap tops out lower than a held jump, in 0.2–0.5 after 0.2 s, which shows
        // that early release cuts the rise short.
        Assert.InRange(scene.Player.transform.position.y, 0.2f, 0.5f);
        scene.Step(1f);
        Assert.True(scene.Motor.IsGrounded);
        Assert.Equal(0f, scene.Player.transform.position.y, 2);
        // Coyote time: a press just after the ground falls away still takes off.
        scene.Player.transform.position = new Vector3(0f, 0.5f, 0f);
        scene.Step(2 * InnScene.FrameSeconds);
        Drive.Hold(scene, 0.1f, "<Keyboard>/space");
        Assert.True(scene.Player.transform.position.y > 0.8f);
    }

    [Fact]
    public void CrouchHoldsUnderACeilingUntilThereIsRoom()
    {
        InnScene scene = InnScene.Build();
        Drive.Hold(scene, 0.2f, "<Keyboard>/leftCtrl");
        // Two separate holds of 0.2 s and 0.5 s show the crouch is read while the key is held.
        Drive.Hold(scene, 0.5f, "<Keyboard>/leftCtrl");
        // Crouching brings the controller height from 1.8 to 1.1 and lowers the camera pivot from
        // 1.6 to 1.35.
        Assert.Equal(1.1f, scene.Player.GetComponent<CharacterController>().height, 3);
        Assert.Equal(1.6f - 0.25f, scene.Motor.CameraPivot.localPosition.y, 2);
        var ceiling = new GameObject("Ceiling", typeof(BoxCollider));
        // A unit box centred at a height of 2 reaches down to 1.5, below the standing height of
        // 1.8, so the player stays crouched until the box is destroyed.
        ceiling.transform.position = new Vector3(0f, 2f, 0f);
        scene.Step(1f);
        Assert.True(scene.Motor.IsCrouching);
        Object.Destroy(ceiling);
        scene.Step(1f);
        Assert.False(scene.Motor.IsCrouching);
        Assert.Equal(1.8f, scene.Player.GetComponent<CharacterController>().height, 3);
    }

    [Fact]
    public void MouseAndStickTurnAndPitchTheView()
    {
        InnScene scene = InnScene.Build();
        InputDriver.Set("<Mouse>/delta", new Vector2(4f, 2f));
        scene.Step(10 * InnScene.FrameSeconds);
        InputDriver.ReleaseAll();
        // Ten frames of a (4, 2) delta give 40 px of yaw for 4.8° and 20 px of pitch for −2.4°,
        // which is 0.12° per pixel at 1080 px.
        Assert.Equal(4.8f, scene.Player.transform.localEulerAngles.y, 2);
        Assert.Equal(-2.4f, scene.Motor.LookPitch, 2);
        // Scaled to a 1080-pixel-high screen: a taller screen turns less for the same delta.
        Screen.height = 2160;
        InputDriver.Set("<Mouse>/delta", new Vector2(4f, 0f));
        scene.Step(10 * InnScene.FrameSeconds);
        Screen.height = 1080;
        InputDriver.ReleaseAll();
        // At 2160 px the same 40 px counts as 20 px and adds only 2.4°, for a total of 7.2°.
        Assert.Equal(7.2f, scene.Player.transform.localEulerAngles.y, 2);
        InputDriver.Set("<Gamepad>/rightStick", new Vector2(0f, 1f));
        scene.Step(0.5f);
        // Full stick up for 0.5 s pitches by 70° more, a rate of 140°/s, and another 0.5 s hits
        // the −85° limit.
        Assert.Equal(-2.4f - 70f, scene.Motor.LookPitch, 1);
        scene.Step(0.5f);
        Assert.Equal(-85f, scene.Motor.LookPitch);
        InputDriver.ReleaseAll();
        scene.Motor.SetLookPitch(100f);
        // SetLookPitch clamps to the same ±85° range.
        Assert.Equal(85f, scene.Motor.LookPitch);
    }

    [Fact]
    public void EmoteWheelCheersWithAHop()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        InputDriver.Set("<Keyboard>/q", 1f);
        // Holding q opens the wheel, and a rightward delta picks Cheer.
        InputDriver.Set("<Mouse>/delta", new Vector2(8f, 0f));
        scene.Step(0.1f);
        Assert.True(scene.Motor.IsEmoteWheelOpen);
        Assert.Equal(PlayerEmote.Cheer, scene.Motor.HighlightedEmote);
        InputDriver.ReleaseAll();
        // Letting go of the wheel sends the highlighted emote to the network player on the next
        // frame.
        scene.Step(InnScene.FrameSeconds);
        Assert.Equal(PlayerEmote.Cheer, scene.Network.CurrentEmote);
        scene.Step(0.55f);
        // The hop does not start at once: the player is still grounded 0.55 s after the cheer and
        // airborne 0.1 s later.
        Assert.True(scene.Motor.IsGrounded);
        scene.Step(0.1f);
        Assert.False(scene.Motor.IsGrounded);
    }

    [Fact]
    public void MarkPingsThePointLookedAt()
    {
        InnScene scene = InnScene.Build();
        scene.Player.transform.rotation = Quaternion.Euler(0f, -20f, 0f);
        Drive.Hold(scene, InnScene.FrameSeconds, "<Mouse>/middleButton");
        scene.Step(InnScene.FrameSeconds);
        // Even with the player turned −20°, the ping lands where the camera points, at the screen
        // centre, and carries the player's name.
        Assert.Equal("Ping Objective | (0.50, 0.50) | ? | Brom", Assert.Single(Drive.Hud(scene, "Ping")));
    }

    [Fact]
    public void MountingSeatsThePlayerAndDismountingFindsRoom()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        var seat = new Pose(new Vector3(5f, 0.5f, 5f), Quaternion.identity);
        scene.Motor.SetMountedPose(seat, new Pose(new Vector3(5f, 1.8f, 5f), Quaternion.identity));
        InputDriver.Set("<Mouse>/delta", new Vector2(4f, 0f));
        scene.Step(0.1f);
        // While mounted, the mouse delta goes to StabDelta and the player's yaw stays at 0.
        Assert.Equal(new Vector2(4f, 0f), scene.Motor.StabDelta);
        Assert.Equal(0f, scene.Player.transform.localEulerAngles.y);
        scene.Motor.ReleaseMountedPose();
        // Release first tries the spot the player came from, which here is the origin.
        Assert.Equal(0f, scene.Player.transform.position.magnitude, 3);
        Assert.True(scene.Player.GetComponent<CharacterController>().enabled);

        // With the spot it came from taken, it steps down onto the nearest clear ground instead.
        scene.Motor.SetMountedPose(seat, seat);
        new GameObject("Blocker", typeof(BoxCollider)).transform.position = new Vector3(0f, 0.5f, 0f);
        scene.Motor.ReleaseMountedPose();
        Assert.False(scene.Motor.HasMountedPose);
        // With the origin blocked, the player ends up 1.2 from the seat's footprint at (5, 0.1,
        // 5).
        Assert.Equal(1.2f, Vector3.Distance(scene.Player.transform.position, new Vector3(5f, 0.1f, 5f)), 2);

        // Asleep, it is let go at once, where it sits.
        scene.Motor.SetMountedPose(seat, seat);
        scene.Network.IsSleeping = true;
        scene.Motor.ReleaseMountedPose();
        Assert.False(scene.Motor.HasMountedPose);
        // A sleeping player is released right at the seat position, with its controller turned
        // back on.
        Assert.Equal(seat.position, scene.Player.transform.position);
        Assert.True(scene.Player.GetComponent<CharacterController>().enabled);
    }

    [Fact]
    public void WalkingIntoTheCratePushesItAndAClientsPushIsCheckedForReach()
    {
        InnScene scene = InnScene.Build();
        Drive.Hold(scene, 1f, Forward);
        // One second of walking into the crate pushes it along +z with no sideways x.
        Vector3 shoved = scene.Crate.linearVelocity;
        Assert.InRange(shoved.z, 0.5f, 4f);
        Assert.Equal(0f, shoved.x, 3);

        // As a client, the push goes through TryRequestPush, so the reach check applies.
        scene.Interaction.isServer = false;
        scene.Crate.linearVelocity = Vector3.zero;
        scene.Crate.transform.position = new Vector3(0f, 0.5f, 30f);
        InputDriver.Set(Forward, 1f);
        scene.Step(0.2f);
        Vector3 chest = scene.Player.transform.position + new Vector3(0f, 1f, 0.4f);
        // A point 3 m beyond the chest is out of reach. The call returns true, but the crate's
        // velocity stays at zero.
        Assert.True(scene.Interaction.TryRequestPush(scene.Crate, chest + Vector3.forward * 3f));
        Assert.Equal(Vector3.zero, scene.Crate.linearVelocity);
        Assert.True(scene.Interaction.TryRequestPush(scene.Crate, chest));
        Assert.True(scene.Crate.linearVelocity.z > 0f);
    }

    [Fact]
    public void TheTurningDeckCarriesThePlayerAndAJumpKeepsItsMotion()
    {
        InnScene scene = InnScene.Build();
        // Starting at (10, 0.25, 0) puts the player on the deck, 2 m from its centre.
        scene.Player.transform.position = new Vector3(10f, 0.25f, 0f);
        scene.Step(0.1f);
        float yaw = scene.Player.transform.localEulerAngles.y;
        Vector3 before = scene.Player.transform.position - scene.Deck.position;
        scene.Step(1f);
        Vector3 offset = scene.Player.transform.position - scene.Deck.position;
        Assert.Equal(2f, new Vector3(offset.x, 0f, offset.z).magnitude, 1);
        // Over 1 s the player's bearing around the deck changes by −20° in atan2 terms, while its
        // yaw turns +20°, so the player both orbits and faces along with the deck.
        Assert.Equal(-20f, (Mathf.Atan2(offset.z, offset.x) - Mathf.Atan2(before.z, before.x)) * Mathf.Rad2Deg, 0);
        Assert.Equal(20f, Mathf.DeltaAngle(yaw, scene.Player.transform.localEulerAngles.y), 0);
        Drive.Hold(scene, InnScene.FrameSeconds, "<Keyboard>/space");
        scene.Step(0.1f);
        Assert.False(scene.Motor.IsGrounded);
        // After a jump the planar speed equals the deck's rim speed at a radius of 2, which is
        // 2π·2·ω/360, so the player keeps the deck's motion in the air.
        Assert.Equal(2f * Mathf.PI * 2f * InnScene.DeckDegreesPerSecond / 360f, scene.Motor.PlanarVelocity.magnitude, 1);
    }
}
