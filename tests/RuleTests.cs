/*
 * Checks the rules and edge cases beneath the jobs in the same way as JobTests: it builds a scene
 * through TestScene, drives input and time through the Host, and asserts on the scripts' state.
 * The cases covered are a spent budget, a blocker that goes away, tail trimming at a corner at a
 * low frame rate, a negative receiver target, and refused or cancelled placement.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestScene;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests {
    [Fact]
    public void SpentBudgetStopsTheTransmissionAndStartsNoOther() {
        PlayLevel1();
        var level = Find<LevelResources>();
        // A 0.5 s budget runs out halfway through 1 s of holding Jump, which stops the signal; a
        // fresh Jump click then adds no second signal.
        level.transmitterTime = 0.5f;
        Host.Press("Jump");
        Host.Run(1);
        var transmitter = level.interactableTransmitters[0];
        Assert.False(transmitter.signals.Single().IsEmitting);
        Click("Jump");
        Assert.Single(transmitter.signals);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BlockerLetsItsHeadGoWhenItLeavesOrIsDestroyed(bool destroy) {
        GameObject wall = null;
        Start(() => wall = Scenes.Fixed("Blocker", 3.5f, 0.5f, 0));
        transmitter.StartTransmitting();
        Host.Run(1);
        var segment = transmitter.signals.Single();
        Assert.True(segment.IsBlocked);
        if (destroy) Object.Destroy(wall);
        else wall.transform.position = new Vector3(3.5f, 0.5f, 5);
        Host.Run(0.2f);
        Assert.False(segment.IsBlocked);
        Assert.True(segment.HeadPosition.x > 3.5f);
    }

    [Fact]
    public void TailOnASlantedPathIsTrimmedAtTheCornerAtThirtyFramesASecond() {
        Start(() => Scenes.Fixed("Reflector", 3.5f, 3.5f, 0));
        // Turned to 45 degrees, the signal heads for the reflector at (3.5, 3.5) and makes a
        // three-point path with a corner. At 30 frames a second, the tail must still be cut at
        // that corner, leaving two points with point 1 at z below 3.
        transmitter.transform.eulerAngles = new Vector3(0, 45, 0);
        transmitter.StartTransmitting();
        Host.Run(1.5f);
        var path = transmitter.signals.Single().GetComponent<LineRenderer>();
        Assert.Equal(3, path.positionCount);
        transmitter.StopTransmitting();
        Host.Run(1.5f, 1f / 30);
        Assert.Equal(2, path.positionCount);
        Assert.True(path.GetPosition(1).z < 3);
    }

    [Fact]
    public void ReceiverWithANegativeTargetNeedsItsClipLengthThenTheNextSceneLoads() {
        // With a target of -1, the level waits on the Message clip: after 1.5 s one to three
        // letters of ABCD show, 1 s later all four show with the clip playing, and 1.5 s after
        // that Next loads.
        Start(() => Receiver(3.5f, 0.5f, -1));
        transmitter.StartTransmitting();
        Host.Run(1.5f);
        Assert.InRange(level.textObj.text.Length, 1, 3);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Host.Run(1);
        Assert.Equal("ABCD", level.textObj.text);
        Assert.True(Playing("Message"));
        Host.Run(1.5f);
        Assert.Equal("Next", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PlacingIsRefusedOverAnotherObjectAndOnlyUnplacedSelectionsAreDropped() {
        PlayLevel1();
        var button = Find<UnityEngine.UI.Button>("EnvironmentObjectButton(Clone)");
        Host.Mouse(750, 450);
        button.onClick.Invoke();
        var placed = UIHandler.Instance.SelectedObject;
        Host.Frame();
        Click("Fire1");
        button.onClick.Invoke();
        var held = UIHandler.Instance.SelectedObject;
        Host.Run(0.1f);
        // A second object held over the first one's cell gets a red effect, and Fire1 will not
        // place it. Fire2 then destroys it, while Fire2 on the selected, placed object leaves that
        // object in place.
        Assert.Equal(1, Find<ParticleSystem>("PlacementEffect(Clone)").main.startColor.r);
        Click("Fire1");
        Assert.False(held.GetComponent<EnvironmentObject>().isPlaced);
        Click("Fire2");
        Assert.True(held == null);
        Click("Fire1");
        Assert.Same(placed, UIHandler.Instance.SelectedObject);
        Click("Fire2");
        Assert.True(placed != null);
    }
}
