// Stand-in for the Unity engine: Resources.Load of the project's prefabs (JSON) and sounds (WAV),
// and audio sources whose play state runs on the host's frames. No sound device is rebuilt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public class AudioClip : Object {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool playOnAwake = true;
        [NonSerialized] float time, oneShotLeft;
        [NonSerialized] bool playing, paused, temporary;

        public bool isPlaying => playing || oneShotLeft > 0;
        /// <summary>Resumes after Pause, else starts from the beginning.</summary>
        public void Play() {
            if (!paused) time = 0;
            paused = false;
            playing = clip != null;
        }
        public void Pause() {
            paused = playing;
            playing = false;
        }
        public void Stop() {
            playing = paused = false;
            time = 0;
        }
        public void PlayOneShot(AudioClip clip) {
            if (clip != null) oneShotLeft = Math.Max(oneShotLeft, clip.length);
        }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.clip = clip;
            source.volume = volume;
            source.temporary = true;
            source.Play();
        }

        internal void Advance(float deltaTime) {
            oneShotLeft -= deltaTime;
            if (playing && (time += deltaTime) >= clip.length) {
                if (loop) time %= clip.length;
                else Stop();
            }
            if (temporary && !isPlaying) Destroy(gameObject);
        }
    }

    /// <summary>Loads Resources/PATH.json as a prefab and Resources/PATH.wav as a clip, once per path; null when neither exists.</summary>
    public static class Resources {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Casts whatever asset the path already loaded, JSON before WAV, so a path with both files
        /// gives null for Load&lt;AudioClip&gt;; Unity's Load&lt;T&gt; looks for an asset of type T
        /// at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path) {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".json")) {
                asset = Prefab(JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement, null);
            }
            else if (File.Exists(file + ".wav")) {
                asset = new AudioClip { name = Path.GetFileName(path), length = WavLength(File.ReadAllBytes(file + ".wav")) };
            }
            return loaded[path] = asset;
        }

        /// <summary>
        /// Only a length is made from the file: the data chunk's byte count over the byte rate
        /// stored at offset 28 of the WAV header. No samples are decoded, unlike a Unity AudioClip.
        /// </summary>
        static float WavLength(byte[] wav) {
            var bytesPerSecond = BitConverter.ToInt32(wav, 28);
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4)) {
                if (wav[at] == 'd' && wav[at + 1] == 'a' && wav[at + 2] == 't' && wav[at + 3] == 'a') {
                    return (float)BitConverter.ToInt32(wav, at + 4) / bytesPerSecond;
                }
            }
            return 0;
        }

        /// <summary>
        /// An asset object from {"name", "layer", "components": {"Type": {"member": value}}, "children": [...]}:
        /// a value is a number, boolean or string, an array of 3 or 4 numbers for a Vector3 or Color, or a child's name for a GameObject.
        /// </summary>
        static GameObject Prefab(JsonElement json, Transform parent) {
            var g = new GameObject(json.GetProperty("name").GetString(), true, true);
            g.transform.parent = parent;
            if (json.TryGetProperty("layer", out var layer)) g.layer = layer.GetInt32();
            if (json.TryGetProperty("children", out var children)) {
                foreach (var child in children.EnumerateArray()) Prefab(child, g.transform);
            }
            if (!json.TryGetProperty("components", out var components)) return g;
            foreach (var entry in components.EnumerateObject()) {
                var type = Type.GetType("UnityEngine." + entry.Name) ?? Type.GetType("UnityEngine.UI." + entry.Name)
                    ?? Type.GetType(entry.Name + ", Assembly-CSharp", true);
                var c = g.components.FirstOrDefault(k => k.GetType() == type) ?? g.AddComponent(type, true);
                foreach (var member in entry.Value.EnumerateObject()) Set(c, member.Name, member.Value);
            }
            return g;
        }

        static void Set(Component c, string name, JsonElement json) {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var field = c.GetType().GetField(name, all);
            var property = field == null ? c.GetType().GetProperty(name, all) : null;
            var type = field?.FieldType ?? property.PropertyType;
            object value;
            if (json.ValueKind == JsonValueKind.Array) {
                var n = json.EnumerateArray().Select(e => e.GetSingle()).ToArray();
                value = type == typeof(Color) ? new Color(n[0], n[1], n[2], n[3]) : (object)new Vector3(n[0], n[1], n[2]);
            }
            else if (type == typeof(GameObject)) {
                value = c.transform.children.Select(t => t.gameObject).First(g => g.name == json.GetString());
            }
            else if (json.ValueKind == JsonValueKind.Number) value = Convert.ChangeType(json.GetDouble(), type);
            else if (json.ValueKind == JsonValueKind.String) value = json.GetString();
            else value = json.GetBoolean();
            if (field != null) field.SetValue(c, value);
            else property.SetValue(c, value);
        }
    }
}
