// The start: does the engine's part for the game on the stand-in for the Unity engine. It builds
// the scenes Menu and Level1 in code, reads commands from standard input, runs the frames and
// prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {
    /// <summary>
    /// Host.Start loads entry 0, so play opens on Menu; SceneManager finds a scene by its place in
    /// this list or by the name paired with its builder.
    /// </summary>
    public static readonly (string, Action)[] BuildList = { ("Menu", Menu), ("Level1", Level1) };

    public static Transform Canvas() {
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1600, 1000);
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    /// <summary>
    /// The RectTransform replaces the plain Transform the GameObject was made with, so Show prints
    /// the element by its anchoredPosition; T is added after it and returned.
    /// </summary>
    public static T UI<T>(string name, Transform canvas) where T : Component {
        var g = new GameObject(name);
        g.AddComponent<RectTransform>().parent = canvas;
        return g.AddComponent<T>();
    }

    /// <summary>An object on the grid at signal height that stops signals in its trigger box.</summary>
    public static GameObject Station(string name, float x, float z, float yaw, float size) {
        var g = new GameObject(name);
        g.transform.position = new Vector3(x, 0.5f, z);
        g.transform.eulerAngles = new Vector3(0, yaw, 0);
        g.AddComponent<SignalBlocker>();
        var box = g.AddComponent<BoxCollider>();
        // The trigger is a cube of edge size around the position: the 0.8 transmitter at x 1.5
        // spans x 1.1 to 1.9, and the size 2 relay at (12.5, 6.5) spans x 11.5 to 13.5 and z 5.5
        // to 7.5.
        box.size = Vector3.one * size;
        box.isTrigger = true;
        return g;
    }

    /// <summary>A placeable object from its prefab, standing placed on the grid at signal height.</summary>
    public static GameObject Fixed(string prefab, float x, float z, float yaw) {
        // A null prefab makes Instantiate throw ArgumentException, and a prefab without an
        // EnvironmentObject makes the next line throw NullReferenceException.
        var g = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + prefab), new Vector3(x, 0.5f, z), Quaternion.Euler(0, yaw, 0), null);
        g.GetComponent<EnvironmentObject>().isPlaced = true;
        return g;
    }

    static void Menu() {
        var canvas = Canvas();
        UI<Button>("Play", canvas).onClick.AddListener(canvas.gameObject.AddComponent<MainMenuFunctions>().Play);
    }

    /// <summary>
    /// A 16 by 10 grid seen from above, 100 pixels a cell. The transmitter sends along +x to a swinging
    /// reflector that turns the signal to +z, into a relay that passes it on along -x to the receiver.
    /// </summary>
    static void Level1() {
        // Looking straight down with the Camera stub's orthographic size 5 over 1000 pixels gives
        // 0.01 units a pixel, so the screen spans x 0 to 16 and z 0 to 10; for example, mouse 1250
        // 250 lands on x 12.5, z 2.5, where the reflector stands.
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(8, 10, 5);
        camera.transform.eulerAngles = new Vector3(90, 0, 0);

        var floor = new GameObject("Floor") { layer = 8 };
        floor.AddComponent<FloorGrid>();
        floor.AddComponent<BackgroundController>();
        floor.AddComponent<Renderer>();
        var ground = floor.AddComponent<BoxCollider>();
        ground.size = new Vector3(10, 0.1f, 10);
        ground.center = new Vector3(0, -0.05f, 0);

        var canvas = Canvas();
        // Engine.Load holds back Awake and OnEnable until this builder returns, so fields set
        // after AddComponent here are in place when the components wake.
        var level = new GameObject("LevelResources").AddComponent<LevelResources>();
        level.slider = UI<Slider>("Budget", canvas);
        level.textObj = UI<Text>("Message", canvas);
        UI<Text>("Score", canvas).gameObject.AddComponent<ScoreLabelController>();
        UI<Button>("Reload", canvas).onClick.AddListener(level.ReloadLevel);
        UI<Button>("Menu", canvas).onClick.AddListener(level.GoToMenu);
        new GameObject("MouseHandler").AddComponent<MouseHandler>();

        var transmitter = Station("Transmitter", 1.5f, 2.5f, 90, 0.8f).AddComponent<Transmitter>();

        var swing = Fixed("Reflector", 12.5f, 2.5f, -45).AddComponent<TransformAnimator>();
        swing.RotationAnimationSpeeds = new Vector3(0, 1, 0);
        swing.RotationAnimationAmounts = new Vector3(0, 2, 0);

        var relay = Station("Relay", 12.5f, 6.5f, -90, 2);
        var relayTransceiver = relay.AddComponent<PackageTransceiver>();
        relayTransceiver.receiver = relay.AddComponent<Goal>();
        relayTransceiver.transmitter = relay.AddComponent<Transmitter>();
        relayTransceiver.emitTime = 0.5f;
        relayTransceiver.interval = 0.5f;

        var receiver = Station("Receiver", 3.5f, 6.5f, 0, 1).AddComponent<Goal>();
        receiver.CodeAudioSampleName = "Message";

        level.interactableTransmitters = new[] { transmitter };
        level.receivers = new[] { new LevelResources.LevelGoal { receiver = receiver, targetTime = -1 } };
        level.PlacementObjects = new List<LevelResources.ObjectPlacement> {
            new LevelResources.ObjectPlacement { objectName = "Reflector", objectCountMax = 3 },
            new LevelResources.ObjectPlacement { objectName = "Blocker", objectCountMax = 3 },
        };
        level.message = "SIGNAL RECEIVED";
    }
}

public static class Program {
    public static void Main() {
        Host.Start(Scenes.BuildList);
        for (string line; (line = Console.ReadLine()) != null;) {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A missing word gives the default, and a word that is not a number throws
            // FormatException, which is reported below; the invariant culture fixes the decimal
            // point as a dot.
            float Number(int i, float otherwise) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : otherwise;
            try {
                switch (words.FirstOrDefault()) {
                    case null: break;
                    case "mouse": Host.Mouse(Number(1, 0), Number(2, 0)); break;
                    // Input copies the held buttons only at the start of each frame, so a down and
                    // an up with no wait between them are never seen; a missing name throws
                    // IndexOutOfRangeException.
                    case "down": Host.Press(words[1], Number(2, 1)); break;
                    case "up": Host.Release(words[1]); break;
                    // Runs whole frames of 1/60 second: wait 0.5 runs 30 frames, and wait 0.001
                    // rounds to none.
                    case "wait": Host.Run(Number(1, 0)); break;
                    // The count is 1-based and truncated: click Play 2.9 presses the second
                    // enabled button named Play.
                    case "click": Click(words[1], (int)Number(2, 1)); break;
                    case "show": Show(); break;
                    default: Console.WriteLine("unknown command: " + line); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
                Console.WriteLine("cannot read: " + line);
            }
        }
    }

    static void Click(string name, int n) {
        // Live objects come in creation order; ones without an enabled Button are skipped before
        // counting, and a count of 0 or less, or one past the end, gives null.
        var button = Host.Objects.Where(g => g.name == name).Select(g => g.GetComponent<Button>()).Where(b => b != null && b.enabled).ElementAtOrDefault(n - 1);
        // Listeners run at once, between frames; one that loads a scene only sets the pending
        // scene, which loads at the end of the next frame, so a show before a wait still prints
        // the old scene.
        if (button == null) Console.WriteLine("no button " + name + " " + n);
        else button.onClick.Invoke();
    }

    static void Show() {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // Prints in creation order, UI elements by anchored position and others by world position,
        // two decimals each, then any enabled text, the slider value and the line's points.
        foreach (var g in Host.Objects) {
            var rect = g.transform as RectTransform;
            var line = g.name + " " + (rect != null ? rect.anchoredPosition.ToString() : g.transform.position.ToString());
            var text = g.GetComponent<Text>();
            if (text != null && text.enabled) line += " text \"" + text.text + "\"";
            var slider = g.GetComponent<Slider>();
            if (slider != null) line += " slider " + slider.value.ToString("F2", CultureInfo.InvariantCulture);
            var path = g.GetComponent<LineRenderer>();
            if (path != null) line += " line" + string.Concat(Enumerable.Range(0, path.positionCount).Select(i => " " + path.GetPosition(i)));
            Console.WriteLine(line);
        }
    }
}
