/*
 * Tests the pure rules behind the HUD and the motor: where markers are placed on screen, which
 * alert and badge win, where icons anchor, and how pointer deltas scale. Scene tests then check
 * emote-jump ids, server body pushes, the rule that a held item is not pushed, and how long the
 * deck keeps carrying a player. The static rule methods are called directly with table-driven
 * cases, so the expected numbers can be traced by hand.
 */
using DwarfInn;
using Physical;
using Player;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The rules the HUD and the motor rest on that the other tests do not already walk.
public class RuleTests
{
    /// <summary>
    /// The margin is 0.06. Points behind the camera (z &lt; 0) are mirrored through the centre, and
    /// off-screen points slide along the line from the centre (0.5, 0.5) until they meet the
    /// margin. For (1.8, 0.6) the offset (1.3, 0.1) is scaled by 0.44/1.3, giving y = 0.5 + 0.034 =
    /// 0.534. For (0.7, 0.5) behind the camera the point flips to the left edge. A dead-centre
    /// point behind the camera drops to the bottom margin.
    /// </summary>
    [Theory]
    [InlineData(0.3f, 0.7f, 5f, true, false, 0.3f, 0.7f)]
    [InlineData(1f, 0f, 5f, true, true, 0.94f, 0.06f)]
    [InlineData(1.8f, 0.6f, 5f, false, true, 0.94f, 0.534f)]
    [InlineData(0.7f, 0.5f, -5f, false, true, 0.06f, 0.5f)]
    [InlineData(0.5f, 0.5f, -5f, false, true, 0.5f, 0.06f)]
    public void EdgePlacementKeepsOnScreenPointsAndPushesTheRestToTheEdge(float x, float y, float z, bool onScreen, bool moved, float placedX, float placedY)
    {
        Assert.Equal(onScreen, ObjectiveMarkersView.IsOnScreen(new Vector3(x, y, z)));
        Assert.Equal(moved, ObjectiveMarkersView.EdgePlacement(new Vector3(x, y, z), 0.06f, out Vector2 placed));
        Assert.Equal(placedX, placed.x, 3);
        Assert.Equal(placedY, placed.y, 3);
    }

    /// <summary>
    /// Fleeing outranks investigating. A glove sleep outranks generosity, which in turn outranks a
    /// drugged sleep without the glove.
    /// </summary>
    [Theory]
    [InlineData(true, true, false, false, false, GuestAlertKind.Fleeing, GuestBadgeKind.None)]
    [InlineData(false, true, true, true, false, GuestAlertKind.Investigating, GuestBadgeKind.Generous)]
    [InlineData(false, false, true, true, true, GuestAlertKind.None, GuestBadgeKind.Asleep)]
    [InlineData(false, false, false, true, false, GuestAlertKind.None, GuestBadgeKind.Asleep)]
    public void AlertAndBadgePrecedence(bool fleeing, bool investigating, bool generous, bool drugged, bool gloveSleep, GuestAlertKind alert, GuestBadgeKind badge)
    {
        Assert.Equal(alert, ObjectiveMarkersView.GuestAlert(fleeing, investigating));
        Assert.Equal(badge, ObjectiveMarkersView.GuestBadge(generous, drugged, gloveSleep));
    }

    /// <summary>
    /// The base anchor is y = 1.85 + 0.3 = 2.15. A showing sign that reaches higher, to 2.5, lifts
    /// the anchor to that top, while a lower or hidden sign leaves it at 2.15.
    /// </summary>
    [Theory]
    [InlineData(true, 2.5f, 2.5f)]
    [InlineData(true, 1.5f, 2.15f)]
    [InlineData(false, 2.5f, 2.15f)]
    public void IconsStartAboveATallerShowingSign(bool signShowing, float signTop, float expectedY)
    {
        Assert.Equal(expectedY, ObjectiveMarkersView.IconAnchor(new Vector3(1f, 1.85f, 2f), signShowing, signTop, 0.3f).y, 3);
    }

    [Theory]
    [InlineData(1080, 4f)]
    [InlineData(2160, 2f)]
    [InlineData(0, 4320f)]
    public void PointerDeltasAreScaledToA1080PixelScreen(int height, float expected)
    {
        Assert.Equal(expected, PlayerMotor.NormalizePointerDelta(new Vector2(4f, 0f), height).x, 3);
    }

    [Fact]
    public void EmoteJumpIgnoresIdZeroAndARepeatedId()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        Cheer(scene);
        scene.Step(1.2f);
        Assert.True(scene.Motor.IsGrounded);
        // Once the cheer has landed, the test expects ids 1 and 0 to leave the player grounded,
        // while a new id of 2 lifts it.
        scene.Motor.RequestEmoteJump(1);
        scene.Motor.RequestEmoteJump(0);
        scene.Step(0.1f);
        Assert.True(scene.Motor.IsGrounded);
        scene.Motor.RequestEmoteJump(2);
        scene.Step(0.1f);
        Assert.False(scene.Motor.IsGrounded);
    }

    private static void Cheer(InnScene scene)
    {
        InputDriver.Set("<Keyboard>/q", 1f);
        InputDriver.Set("<Mouse>/delta", new Vector2(8f, 0f));
        scene.Step(0.1f);
        InputDriver.ReleaseAll();
    }

    [Fact]
    public void ServerPushBodyPushesOncePerFixedStepNeverSlowsAndCaps()
    {
        InnScene scene = InnScene.Build();
        Rigidbody crate = scene.Crate;
        // A mass of 0.1 keeps the crate light enough that the target speed is reached and not
        // limited by its weight.
        crate.mass = 0.1f;
        scene.Motor.ServerPushBody(crate, crate.transform.position, Vector3.forward, 2f);
        // A second push in the same fixed step does nothing, so z stays at 2.
        scene.Motor.ServerPushBody(crate, crate.transform.position, Vector3.forward, 2f);
        Assert.Equal(2f, crate.linearVelocity.z, 3);

        scene.Step(0.05f);
        crate.linearVelocity = new Vector3(0f, 0f, 3f);
        // A crate already moving at 3 is not slowed to the target of 2.
        scene.Motor.ServerPushBody(crate, crate.transform.position, Vector3.forward, 2f);
        Assert.Equal(3f, crate.linearVelocity.z, 3);

        scene.Step(0.05f);
        crate.linearVelocity = new Vector3(4f, -1f, 0f);
        scene.Motor.ServerPushBody(crate, crate.transform.position, Vector3.forward, 10f);
        // A push toward 10 on top of (4, −1, 0) ends at a planar speed of 5, and the vertical −1
        // is left alone.
        Assert.Equal(5f, new Vector3(crate.linearVelocity.x, 0f, crate.linearVelocity.z).magnitude, 3);
        Assert.Equal(-1f, crate.linearVelocity.y);
    }

    [Fact]
    public void TheItemItsOwnHandHoldsIsNotPushed()
    {
        InnScene scene = InnScene.Build();
        // Marking the crate as held by this player's own interaction stops the motor from pushing
        // it when the player walks into it.
        scene.Crate.gameObject.AddComponent<PhysicalItem>().OwnerInteraction = scene.Interaction;
        Drive.Hold(scene, 1f, "<Keyboard>/w");
        Assert.Equal(Vector3.zero, scene.Crate.linearVelocity);
    }

    [Fact]
    public void ThePlatformIsLetGoAfterItsContactGrace()
    {
        InnScene scene = InnScene.Build();
        scene.Player.transform.position = new Vector3(10f, 0.25f, 0f);
        scene.Step(0.5f);
        // One frame off the ground is within the grace too: the deck's whole turn still carries it.
        Vector3 onDeck = Quaternion.Inverse(scene.Deck.rotation) * (scene.Player.transform.position - scene.Deck.position);
        // Lifting the player 0.05 for three frames keeps its position in the deck's frame
        // unchanged, within 3 decimal places.
        scene.Player.transform.position += Vector3.up * 0.05f;
        scene.Step(3 * InnScene.FrameSeconds);
        Vector3 carried = Quaternion.Inverse(scene.Deck.rotation) * (scene.Player.transform.position - scene.Deck.position);
        Assert.Equal(0f, new Vector3(carried.x - onDeck.x, 0f, carried.z - onDeck.z).magnitude, 3);
        scene.Player.transform.position = new Vector3(0f, 0f, -5f);
        scene.Step(2 * InnScene.FrameSeconds);
        // Two frames off the deck at (0, 0, −5) still move it sideways, so the grace is still
        // running.
        Assert.NotEqual(0f, scene.Player.transform.position.x);
        scene.Player.transform.position = new Vector3(0f, 0f, -5f);
        scene.Step(4 * InnScene.FrameSeconds);
        Vector3 released = scene.Player.transform.position;
        scene.Step(0.5f);
        // After four frames off the deck the player is let go, and standing still for another 0.5
        // s no longer moves it.
        Assert.Equal(0f, Vector3.Distance(released, scene.Player.transform.position), 4);
    }
}
