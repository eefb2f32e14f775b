// Stand-in for the Unity engine: the values that the game sets and reads on rendering and UI.
// No renderer is rebuilt and nothing is drawn; a host shows these values as text.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Material {
        public Color color = Color.white;
        Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
        internal Material Copy() => new Material { color = color, vectors = new Dictionary<string, Vector4>(vectors) };
    }

    public class Renderer : Component {
        Material shared;
        /// <summary>Each renderer has a material of its own.</summary>
        public Material material { get => shared ??= new Material(); set => shared = value; }
    }

    public class LineRenderer : Renderer {
        List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };

        /// <summary>Growing or shrinking keeps the points that remain.</summary>
        public int positionCount {
            get => points.Count;
            set {
                if (value < points.Count) points.RemoveRange(value, points.Count - value);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }
        public Vector3 GetPosition(int index) => points[index];
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public int GetPositions(Vector3[] positions) {
            var n = Math.Min(positions.Length, points.Count);
            points.CopyTo(0, positions, 0, n);
            return n;
        }
        public void SetPositions(Vector3[] positions) {
            for (int i = 0; i < Math.Min(positions.Length, points.Count); i++) points[i] = positions[i];
        }
    }

    public class ParticleSystem : Component {
        Color startColor = Color.white;
        public MainModule main => new MainModule { system = this };

        public struct MainModule {
            internal ParticleSystem system;
            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }
    }

    public static class Gizmos {
        public static Color color { get; set; }
        /// <summary>
        /// Does nothing in this stub, whereas Unity draws a wireframe box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI {
    public class Slider : MonoBehaviour {
        float current;
        /// <summary>
        /// Always clamps to 0..1 and raises no event, whereas Unity clamps to the slider's
        /// minValue..maxValue (0..1 by default) and raises onValueChanged when the value changes.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class Text : MonoBehaviour {
        public string text = "";
    }

    public class Button : MonoBehaviour {
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent {
            readonly List<Action> calls = new List<Action>();
            public void AddListener(Action call) => calls.Add(call);
            public void Invoke() => calls.ToList().ForEach(call => call());
        }
    }
}
