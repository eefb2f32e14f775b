using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds scenes on the stand-in engine as the example's scenes do, and reads what they hold.</summary>
static class TestScene {
    public static Transmitter transmitter;
    public static LevelResources level;

    /// <summary>A scene "Test" (then an empty "Next") with a camera over the grid, a canvas and a transmitter at (0.5, 0.5) sending along +x.</summary>
    public static void Start(Action build) => Host.Start(("Test", () => {
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(8, 10, 5);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);
        Scenes.Canvas();
        transmitter = Scenes.Station("Transmitter", 0.5f, 0.5f, 90, 0.8f).AddComponent<Transmitter>();
        build();
    }), ("Next", () => { }));

    /// <summary>A receiver with the message clip, and the level that lists it with the message "ABCD".</summary>
    public static Goal Receiver(float x, float z, float target) {
        var goal = Scenes.Station("Receiver", x, z, 0, 1).AddComponent<Goal>();
        goal.CodeAudioSampleName = "Message";
        level = new GameObject("Level").AddComponent<LevelResources>();
        level.message = "ABCD";
        level.textObj = new GameObject("Message").AddComponent<Text>();
        level.receivers = new[] { new LevelResources.LevelGoal { receiver = goal, targetTime = target } };
        return goal;
    }

    public static void PlayLevel1() {
        Host.Start(Scenes.BuildList);
        Find<Button>("Play").onClick.Invoke();
        Host.Run(0.1f);
    }

    public static T Find<T>(string name = null) {
        return Host.Objects.Where(g => name == null || g.name == name).Select(g => g.GetComponent<T>()).First(c => c != null);
    }

    public static bool Playing(string clip) {
        return Host.Objects.SelectMany(g => g.GetComponents<AudioSource>()).Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
    }

    public static void Click(string button) {
        Host.Press(button);
        Host.Frame();
        Host.Release(button);
        Host.Frame();
    }
}
