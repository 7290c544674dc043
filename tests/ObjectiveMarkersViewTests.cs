/*
 * Tests that step a built inn scene and read back the HUD lines that the objective markers view
 * lays out each LateUpdate. Each check goes through Drive.Hud, which is matched against a filter
 * string and returns entries shaped "name | (x, y) | text | extra". The x and y are screen
 * fractions. The tests cover door and guest objectives, alert colours, stacked badges and sleep
 * rings, the restraint bar, per-player pings and the tutorial note. Scene time only moves through
 * scene.Step, so each assertion depends on the total seconds stepped so far.
 */
using System.Linq;
using DwarfInn;
using Player;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the objective markers view shows each LateUpdate.
public class ObjectiveMarkersViewTests
{
    [Fact]
    public void DoorObjectivesFollowTheDeadlineAndTheTrip()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        // After only 0.1 s there is no door objective yet. After 1.1 s in total the
        // deposit-and-shop marker shows at the screen centre, 19 m away.
        Assert.Empty(Drive.Hud(scene, "&"));
        scene.Step(1f);
        Assert.Equal("Marker | (0.50, 0.50) | DEPOSIT & SHOP | 19 m", Assert.Single(Drive.Hud(scene, "&")));
        // Setting IsAtShop and turning the player 180° switches the text to the return leg and
        // moves the door behind the camera, which pushes its marker to the edge.
        scene.Trip.IsAtShop = true;
        scene.Player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        scene.Step(0.1f);
        string marker = Assert.Single(Drive.Hud(scene, "&"));
        Assert.Contains("BUY & RETURN | 21 m", marker);
        // Behind the camera, the button on the player's left settles on the left edge's margin.
        Assert.StartsWith("Marker | (0.06, ", marker);
    }

    [Fact]
    public void GuestObjectivesStandDownWhenTheSignIsReadable()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        Assert.Single(Drive.Hud(scene, "GUEST | 14 m"));
        Assert.Single(Drive.Hud(scene, "PAYMENT | 11 m"));
        // Moving the first guest to (-1, 0, 7) puts it close enough for its sign to be read, and
        // the test expects that to drop the GUEST marker.
        scene.Guests[0].transform.position = new Vector3(-1f, 0f, 7f);
        scene.Step(0.1f);
        Assert.Empty(Drive.Hud(scene, "GUEST"));
    }

    [Fact]
    public void AlertsAreRedForFleeingAndYellowForInvestigatingGuestsOnScreen()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        // The investigating guest stands left of the fleeing one.
        Color[] colours = scene.View.transform.Cast<RectTransform>().Where(t => t.name == "Alert" && t.gameObject.activeSelf)
            .OrderBy(t => t.anchorMin.x).Select(t => t.Find("Mark").GetComponent<TMP_Text>().color).ToArray();
        Assert.Equal(2, colours.Length);
        // The investigating guest's mark is yellow (r 1, g 0.85), and the fleeing guest's mark is
        // red (r 0.9, g 0.2).
        Assert.Equal((1f, 0.85f), (colours[0].r, colours[0].g));
        Assert.Equal((0.9f, 0.2f), (colours[1].r, colours[1].g));
        // Turning around puts both guests behind the camera, and the test expects no alert for
        // off-screen guests.
        scene.Player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        scene.Step(0.1f);
        Assert.Empty(Drive.Hud(scene, "Alert"));
    }

    [Fact]
    public void BadgesStackOverAlertsAndAGloveSleepShowsAnEmptyingRing()
    {
        InnScene scene = InnScene.Build();
        // This guest is both generous and drugged. The $ badge shows, matching
        // AlertAndBadgePrecedence, where generous outranks a drugged sleep without a glove.
        scene.Guests[1].IsDruggedReplicated = true;
        scene.Step(1f);
        Assert.Single(Drive.Hud(scene, "Status | (0.40, 0.56) | $"));
        Assert.Single(Drive.Hud(scene, "Alert | (0.40, 0.56) | !"));
        // The badge shares the alert's screen point but is raised 48 units above the alert's own
        // 26-unit offset, so it sits at 74.
        Assert.Equal(26f + 48f, Assert.Single(scene.View.transform.Cast<RectTransform>(), t => t.name == "Status" && t.Find("Mark").GetComponent<TMP_Text>().text == "$").anchoredPosition.y);
        // A drugged sleep shows the z with no ring.
        Assert.Single(Drive.Hud(scene, "Status | (0.63, 0.57) | z"));
        // The ring goes from 0.83 after 1 s to 0.50 after 3 s. That fits a ring emptying linearly
        // over 6 s, since 1 − 1/6 ≈ 0.83 and 1 − 3/6 = 0.5.
        Assert.Contains("| z | ring 0.83", Assert.Single(Drive.Hud(scene, "ring")));
        scene.Step(2f);
        Assert.Contains("| z | ring 0.50", Assert.Single(Drive.Hud(scene, "ring")));
    }

    [Fact]
    public void RestraintBarFillsWithTheRestraintLeft()
    {
        InnScene scene = InnScene.Build();
        scene.Step(2f);
        // A fill of 0.75 at 2 s and 0.25 at 6 s fits an 8 s restraint. Just past 8 s, at 8.1 s,
        // the bar is gone.
        Assert.Contains("fill 0.75", Assert.Single(Drive.Hud(scene, "Restraint Timer")));
        scene.Step(4f);
        Assert.Contains("fill 0.25", Assert.Single(Drive.Hud(scene, "Restraint Timer")));
        scene.Step(2.1f);
        Assert.Empty(Drive.Hud(scene, "Restraint Timer"));
    }

    [Fact]
    public void PingShowsOnePerPlayerWithItsNameForFourSeconds()
    {
        InnScene scene = InnScene.Build();
        ObjectiveMarkersView.ShowPing(scene.Network, new Vector3(-5f, 1f, 19.5f), -Vector3.forward, Color.white, "Brom");
        // The second ping from the same player replaces the first. The surviving Brom ping is the
        // one at (0, 1.6, 19.5), which lands at the screen centre.
        ObjectiveMarkersView.ShowPing(scene.Network, new Vector3(0f, 1.6f, 19.5f), -Vector3.forward, Color.white, "Brom");
        var guest = new GameObject("Visitor");
        // The object is kept inactive while isOwner is set, so the component starts as a non-owned
        // remote player.
        guest.SetActive(false);
        guest.AddComponent<NetworkPlayer>().isOwner = false;
        guest.SetActive(true);
        ObjectiveMarkersView.ShowPing(guest.GetComponent<NetworkPlayer>(), new Vector3(5f, 1f, 19.5f), -Vector3.forward, Color.white, "Visitor");
        scene.Step(0.1f);
        // Three pings were sent but only two show, one for each player.
        Assert.Equal(2, Drive.Hud(scene, "Ping").Count);
        // A player who leaves takes its ping along.
        Object.Destroy(guest);
        scene.Step(3.4f);
        Assert.Equal("Ping Objective | (0.50, 0.50) | ? | Brom", Assert.Single(Drive.Hud(scene, "Ping")));
        // At 3.5 s the ping's name text is at alpha 0.5, and at 4.1 s the ping has gone. That fits
        // a fade over the last second of four.
        Assert.Equal(0.5f, Assert.Single(Drive.Shown<TMP_Text>(scene, "Ping Objective", "Player Name")).alpha, 1);
        scene.Step(0.6f);
        Assert.Empty(Drive.Hud(scene, "Ping"));
    }

    [Fact]
    public void TutorialNoteMarkerShowsItsTitleButNotToASpectator()
    {
        InnScene scene = InnScene.Build();
        scene.Step(0.1f);
        Assert.EndsWith("| Sweep before noon", Assert.Single(Drive.Hud(scene, "Tutorial Note Marker")));
        // Just creating a NetworkSpectator in the scene is enough for the next step to hide the
        // tutorial marker.
        new GameObject("Spectator", typeof(NetworkSpectator));
        scene.Step(0.1f);
        Assert.Empty(Drive.Hud(scene, "Tutorial"));
    }
}
