using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestScene;

/// <summary>One test for each job in shared/JOBS.md, run through the game's scripts frame by frame.</summary>
public class JobTests {
    [Fact]
    public void MenuPlayLoadsLevel1() {
        Host.Start(Scenes.BuildList);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // The Play listener runs at once, but the scene name is checked only after a frame, so the
        // load may take effect during that frame.
        Find<Button>("Play").onClick.Invoke();
        Host.Frame();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void JumpTransmitsWhileHeldAndSpendsTheBudget() {
        PlayLevel1();
        var level = Find<LevelResources>();
        var transmitter = level.interactableTransmitters[0];
        Host.Press("Jump");
        Host.Run(1);
        Assert.True(transmitter.signals.Single().IsEmitting);
        // One second of holding Jump is expected to leave the budget slider at 0.9, to two
        // decimals.
        Assert.Equal(0.9f, level.slider.value, 2);
        Assert.True(Playing("EmitSignal"));
        Host.Release("Jump");
        Host.Frame();
        // Releasing Jump must stop both the segment's emission and the EmitSignal clip within a
        // single frame.
        Assert.False(transmitter.signals.Single().IsEmitting);
        Assert.False(Playing("EmitSignal"));
    }

    [Fact]
    public void SignalTravelsThenItsTailCatchesTheStoppedHead() {
        // Puts a Wall station at x 3.5, ahead of the transmitter at x 0.5 on its +x path, so the
        // head stops there while the tail keeps coming.
        Start(() => Scenes.Station("Wall", 3.5f, 0.5f, 0, 1));
        transmitter.StartTransmitting();
        Host.Run(0.2f);
        var segment = transmitter.signals.Single();
        // The head starts at the transmitter's x of 0.5 and moves at SIGNAL_SPEED, so after 0.2 s
        // it is expected at 0.5 + 0.2 × SIGNAL_SPEED.
        Assert.Equal(0.5f + Transmitter.SIGNAL_SPEED * 0.2f, segment.HeadPosition.x, 2);
        transmitter.StopTransmitting();
        Host.Run(2);
        // Uses == rather than Assert.Null, relying on Unity's Object equality, under which a
        // destroyed object compares equal to null while the C# reference is still set.
        Assert.True(segment == null);
        Assert.Empty(transmitter.signals);
    }

    [Fact]
    public void ReflectorTurnsTheSignalAndPausesItsAnimationWhileTheSignalIsOnIt() {
        TransformAnimator animator = null;
        // The reflector sits at (4.5, 0.5), turned -45 degrees in the +x path, and carries the
        // animator that the signal should pause.
        Start(() => animator = Scenes.Fixed("Reflector", 4.5f, 0.5f, -45).AddComponent<TransformAnimator>());
        transmitter.StartTransmitting();
        // Stops after 120 frames at most, so a signal that never arrives fails the next assertion
        // instead of looping forever.
        for (int i = 0; i < 120 && animator.enabled; i++) Host.Frame();
        Assert.False(animator.enabled);
        Assert.True(Playing("SignalDeflect"));
        Host.Frame();
        // One frame after the hit, the segment's head runs along +z.
        Assert.True(transmitter.signals[0].HeadDirection == Vector3.forward);
        transmitter.StopTransmitting();
        Host.Run(1.5f);
        // After the tail has passed, 1.5 s after stopping, the animation is expected to run again.
        Assert.True(animator.enabled);
    }

    [Fact]
    public void BlockerAcrossALivePathCutsTheSegmentThere() {
        Start(() => { });
        transmitter.StartTransmitting();
        Host.Run(1);
        // The blocker appears at x 3.5 across a signal that has already run for 1 s.
        Scenes.Fixed("Blocker", 3.5f, 0.5f, 0);
        Host.Frame();
        var first = transmitter.signals[0].GetComponent<LineRenderer>();
        // Right after the cut, signals[0], the part beyond the blocker, ends at x 3.9. Half a
        // second later that end is past x 5, so the detached part keeps travelling.
        Assert.Equal(3.9f, first.GetPosition(first.positionCount - 1).x, 3);
        Host.Run(0.5f);
        Assert.True(first.GetPosition(first.positionCount - 1).x > 5);
        // signals[1] is the part still fed by the transmitter: it is blocked yet still emitting,
        // its head stops at x 3.1 to 3.2 before the blocker, and its point 1 stays at the
        // transmitter's x of 0.5.
        var cut = transmitter.signals[1];
        Assert.True(cut.IsBlocked && cut.IsEmitting);
        Assert.InRange(cut.HeadPosition.x, 3.1f, 3.2f);
        Assert.Equal(0.5f, cut.GetComponent<LineRenderer>().GetPosition(1).x);
    }

    [Fact]
    public void ReceiverCountsFromHeadToTailAndPlaysItsClipMeanwhile() {
        Goal goal = null, own = null;
        Start(() => {
            // Sets a 4 s target for the receiver at (3.5, 0.5). The Goal on the transmitter itself
            // checks that the transmitter's own signal is not counted.
            goal = Receiver(3.5f, 0.5f, 4);
            own = transmitter.gameObject.AddComponent<Goal>();
        });
        transmitter.StartTransmitting();
        Host.Run(1);
        transmitter.StopTransmitting();
        Assert.True(Playing("Message"));
        Host.Run(1);
        // The signal was sent for 1 s, so about 1 s is received from head to tail. With a target
        // of 4, the slider reads 1 / 4 = 0.25.
        Assert.Equal(1, goal.timeReceived, 1);
        Assert.Equal(0, own.timeReceived);
        Assert.False(Playing("Message"));
        var slider = Host.Objects.Where(g => g.name == "GoalSlider(Clone)").Last();
        Assert.Equal(0.25f, slider.GetComponent<Slider>().value, 1);
        Assert.Same(Find<Canvas>().transform, slider.transform.parent);
    }

    [Fact]
    public void Level1RevealsItsMessagePlaysTheClipAndReturnsToMenu() {
        PlayLevel1();
        var level = Find<LevelResources>();
        // Holds Jump for 2.5 s, then waits 6 s for the signal to arrive and the message to show.
        // Three seconds more lead back to Menu.
        Host.Press("Jump");
        Host.Run(2.5f);
        Host.Release("Jump");
        Host.Run(6);
        Assert.Equal("SIGNAL RECEIVED", level.textObj.text);
        Assert.True(Playing("Message"));
        Host.Run(3);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ReloadRebuildsTheLevelAndMenuLeavesIt() {
        PlayLevel1();
        var before = Find<LevelResources>();
        Find<Button>("Reload").onClick.Invoke();
        Host.Frame();
        // The reload destroys the old LevelResources, which Unity's Object equality then reports
        // as == null.
        Assert.True(before == null);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Find<Button>("Menu").onClick.Invoke();
        Host.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ButtonGivesAnObjectThatSnapsPlacesAndRotates() {
        PlayLevel1();
        var buttons = Host.Objects.Where(g => g.name == "EnvironmentObjectButton(Clone)").ToList();
        // Level1 is expected to offer exactly two EnvironmentObjectButton clones.
        Assert.Equal(2, buttons.Count);
        buttons[0].GetComponent<Button>().onClick.Invoke();
        var held = UIHandler.Instance.SelectedObject;
        // The mouse at screen point (750, 450) is expected to snap the held object to the cell
        // centre (7.5, 0.5, 4.5).
        Host.Mouse(750, 450);
        Host.Run(0.1f);
        // While held, the object is half transparent, and the placement effect's start colour has
        // full blue over a free cell; RuleTests expects full red over an occupied one.
        Assert.Equal(0.5f, held.GetComponent<Renderer>().material.color.a);
        Assert.True(held.transform.position == new Vector3(7.5f, 0.5f, 4.5f));
        Assert.Equal(1, Find<ParticleSystem>("PlacementEffect(Clone)").main.startColor.b);
        // The first click places the object, deselects it and removes the effect. The second click
        // selects the placed object again.
        Click("Fire1");
        Assert.True(held.GetComponent<EnvironmentObject>().isPlaced);
        Assert.Null(UIHandler.Instance.SelectedObject);
        Assert.DoesNotContain(Host.Objects, g => g.name == "PlacementEffect(Clone)");
        Click("Fire1");
        Assert.Same(held, UIHandler.Instance.SelectedObject);
        Host.Run(0.2f);
        // After a 0.2 s wait, one frame of Horizontal at 1 is expected to turn the held object 45
        // degrees and start one of its sounds.
        Host.Press("Horizontal", 1);
        Host.Frame();
        Assert.Equal(45, held.transform.eulerAngles.y, 2);
        Assert.Contains(held.GetComponents<AudioSource>(), s => s.isPlaying);
    }

    [Fact]
    public void FloorGridCoversItsCellsDrawsItsLinesAndSnaps() {
        PlayLevel1();
        var grid = Find<FloorGrid>();
        // The grid has 16 × 10 cells, matching _Resolution, and is centred at (8, 0, 5). It draws
        // 17 + 11 = 28 lines, and a point snaps to its cell centre at height 0.5, so (3.7, 0, 2.2)
        // goes to (3.5, 0.5, 2.5).
        Assert.True(grid.transform.localScale == new Vector3(1.6f, 1, 1));
        Assert.True(grid.transform.position == new Vector3(8, 0, 5));
        Assert.Equal(28, Host.Objects.Count(g => g.name == "GridLineObject(Clone)"));
        Assert.True(grid.GetNearestGridPosition(new Vector3(3.7f, 0, 2.2f)) == new Vector3(3.5f, 0.5f, 2.5f));
        var resolution = grid.GetComponent<Renderer>().material.GetVector("_Resolution");
        Assert.Equal((16f, 10f), (resolution.x, resolution.y));
    }

    [Fact]
    public void RelayWaitsThenTransmitsInBurstsWhileDrainingItsReceiver() {
        Goal goal = null;
        Transmitter relay = null;
        Start(() => {
            goal = Receiver(8.5f, 8.5f, 100);
            relay = goal.gameObject.AddComponent<Transmitter>();
            var transceiver = goal.gameObject.AddComponent<PackageTransceiver>();
            (transceiver.receiver, transceiver.transmitter, transceiver.emitTime) = (goal, relay, 0.3f);
        });
        Host.Run(0.5f);
        // At t 0.5 the receiver holds 0.5 s. No burst has started by t 1.0, but one has started by
        // t 1.6 and stops 0.3 s later, which is the emitTime, leaving 0.5 − 0.3 = 0.2 s. Within
        // 1.5 s more, a second burst drains the rest to 0 or below.
        goal.timeReceived = 0.5f;
        Host.Run(0.5f);
        Assert.Empty(relay.signals);
        Host.Run(0.6f);
        Assert.True(relay.signals.Single().IsEmitting);
        Host.Run(0.3f);
        Assert.False(relay.signals.Single().IsEmitting);
        Assert.Equal(0.2f, goal.timeReceived, 1);
        Host.Run(1.5f);
        Assert.Equal(2, relay.signals.Count);
        Assert.True(goal.timeReceived <= 0);
    }

    [Fact]
    public void AnimatorStepsBackAndForthOrSwingsAsASine() {
        TransformAnimator stepper = null, swinger = null;
        Start(() => {
            stepper = new GameObject("Stepper").AddComponent<TransformAnimator>();
            (stepper.DiscreteRotation, stepper.StepTime, stepper.NumberOfStepsEachDirection) = (true, 0.25f, 2);
            stepper.DiscreteRotationStepAmounts = new Vector3(0, 15, 0);
            swinger = new GameObject("Swinger").AddComponent<TransformAnimator>();
            swinger.RotationAnimationSpeeds = swinger.TranslationAnimationSpeeds = Vector3.one;
            swinger.RotationAnimationAmounts = new Vector3(0, 10, 0);
            swinger.TranslationAnimationAmounts = new Vector3(2, 0, 0);
        });
        // The stepper turns 15 degrees every 0.25 s, two steps each way, so it reads 15 at 0.35 s,
        // 30 at 0.6 s, and 15 again at 0.85 s on its way back.
        Host.Run(0.35f);
        Assert.Equal(15, stepper.transform.eulerAngles.y, 2);
        Host.Run(0.25f);
        Assert.Equal(30, stepper.transform.eulerAngles.y, 2);
        Host.Run(0.25f);
        Assert.Equal(15, stepper.transform.eulerAngles.y, 2);
        // Brings the total time to π/2 s. With speeds of 1 the sine is at its peak, giving the
        // full 10 degrees of rotation and an x offset of 2.
        Host.Run(System.MathF.PI / 2 - 0.85f);
        Assert.Equal(10, swinger.transform.eulerAngles.y, 0);
        Assert.Equal(2, swinger.transform.position.x, 1);
    }

    [Fact]
    public void AudioHubIsMadeOnceOnItsOwnObjectAndOutlivesSceneLoads() {
        Host.Start(("A", () => { }), ("B", () => { }));
        // Reading Instance makes the hub on a new object, which is the only object in the empty
        // scene A.
        var hub = AudioPlayer.Instance;
        Assert.Single(Host.Objects);
        hub.PlayTransmission();
        hub.PlayReceive();
        hub.PlaySignalDeflect();
        Assert.True(Playing("EmitSignal") && Playing("SignalReceive") && Playing("SignalDeflect"));
        SceneManager.LoadScene("B");
        // The hub and its EmitSignal playback must survive loading scene B, and keep playing until
        // StopTransmission is called.
        Host.Frame();
        Assert.Same(hub, AudioPlayer.Instance);
        Assert.True(Playing("EmitSignal"));
        hub.StopTransmission();
        Assert.False(Playing("EmitSignal"));
    }

    [Fact]
    public void ScoreLabelShowsTheScore() {
        Host.Start(("S", () => Scenes.UI<Text>("Score", Scenes.Canvas()).gameObject.AddComponent<ScoreLabelController>()));
        // The label picks up the changed score only on the following frame.
        GameplayStatics.Score = 5;
        Host.Frame();
        Assert.Equal("Score: 5", Find<Text>("Score").text);
    }
}
