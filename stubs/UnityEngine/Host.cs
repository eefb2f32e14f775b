// Stand-in for the Unity engine: the frame loop, scenes, time, input and logging, and the Host
// through which a program that does the engine's part builds the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>What a host program calls: the build list, frames, input and the scene's objects.</summary>
    public static class Host {
        /// <summary>Clears the engine, sets the build list (scene names in order, each with its builder) and loads the first.</summary>
        public static void Start(params (string name, Action build)[] scenes) {
            foreach (var g in Engine.objects.ToList()) Engine.Kill(g);
            Engine.coroutines.Clear();
            Engine.doomed.Clear();
            Physics.contacts.Clear();
            Input.held.Clear();
            Input.NextFrame();
            Input.NextFrame();
            Time.time = 0;
            Engine.scenes = scenes.ToList();
            Engine.Load(0);
        }

        public static void Frame(float deltaTime = 1f / 60) => Engine.Frame(deltaTime);

        public static void Run(float seconds, float deltaTime = 1f / 60) {
            for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Frame(deltaTime);
        }

        public static void Press(string button, float axis = 1) => Input.held[button] = axis;
        public static void Release(string button) => Input.held.Remove(button);
        public static void Mouse(float x, float y) => Input.mousePosition = new Vector3(x, y, 0);
        public static IEnumerable<GameObject> Objects => Engine.Live();
    }

    static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int active, frame;
        internal static int? pendingScene;
        static List<Component> pendingAwake;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => !g.destroyed);
        static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        /// <summary>Calls a private lifecycle or message method by name, as Unity does; an exception is logged.</summary>
        internal static void Call(Component target, string method, object arg = null) {
            if (!(target is MonoBehaviour) || target.destroyed) return;
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var m)) {
                methods[key] = m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try {
                m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void Awaken(Component c) {
            if (c.gameObject.asset) return;
            if (pendingAwake != null) {
                pendingAwake.Add(c);
                return;
            }
            if (c is MonoBehaviour b) b.awoken = true;
            Call(c, "Awake");
            // OnEnable follows Awake here even when enabled is false, as for a clone of a disabled
            // behaviour or one a scene builder turned off, where Unity sends OnEnable only to
            // enabled behaviours.
            Call(c, "OnEnable");
        }

        /// <summary>A List or array field that Unity would serialize starts empty, as its serializer leaves it.</summary>
        internal static void EmptyCollections(Component c) {
            foreach (var f in Serialized(c.GetType())) {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        /// <summary>Fields Unity would serialize: every one of the engine's own, and the public or [SerializeField] ones of a script.</summary>
        static IEnumerable<FieldInfo> Serialized(Type type) {
            for (var t = type; t != typeof(Component); t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Public readonly fields pass this test and are copied to clones, where
                    // Unity's serializer skips readonly fields.
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField)))) {
                        yield return f;
                    }
                }
            }
        }

        internal static T Clone<T>(T original, Transform parent, (Vector3 position, Quaternion rotation)? pose) where T : Object {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copies = new List<(Component from, Component to)>();
            GameObject Copy(GameObject from, Transform under) {
                var to = new GameObject(from.name, false, false) { layer = from.layer };
                map[from] = to;
                foreach (var c in from.components) {
                    var k = to.AddComponent(c.GetType(), false);
                    map[c] = k;
                    copies.Add((c, k));
                }
                to.transform.parent = under;
                foreach (var child in from.transform.children) Copy(child.gameObject, to.transform);
                return to;
            }
            var clone = Copy(root, parent);
            foreach (var (from, to) in copies) {
                foreach (var f in Serialized(from.GetType())) f.SetValue(to, Remap(f.GetValue(from), map));
            }
            clone.name = root.name + "(Clone)";
            // Only the root takes the new pose; its children keep the original children's
            // positions, where Unity moves the whole hierarchy.
            if (pose != null) {
                clone.transform.position = pose.Value.position;
                clone.transform.rotation = pose.Value.rotation;
            }
            foreach (var (_, to) in copies) Awaken(to);
            return (T)map[original];
        }

        /// <summary>A reference into the cloned hierarchy points at its clone; lists and materials are copied.</summary>
        static object Remap(object value, Dictionary<Object, Object> map) {
            switch (value) {
                case Object o:
                    return map.TryGetValue(o, out var k) ? k : o;
                case Material m:
                    return m.Copy();
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), map), i);
                    return array;
                case IList l:
                    var list = (IList)Activator.CreateInstance(l.GetType());
                    foreach (var item in l) list.Add(Remap(item, map));
                    return list;
                default:
                    // Other references, such as a plain class instance, are shared by original and
                    // clone, where Unity's serializer copies a serializable class for the clone.
                    return value;
            }
        }

        internal static void Kill(Object o) {
            if (o.destroyed) return;
            if (o is GameObject g) {
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                foreach (var c in g.components) Call(c, "OnDestroy");
                foreach (var c in g.components) c.destroyed = true;
                g.transform.parent = null;
                objects.Remove(g);
            }
            else Call((Component)o, "OnDestroy");
            o.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c) {
            c.frame = frame;
            try {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception e) {
                Console.Error.WriteLine(e);
                c.done = true;
            }
            c.wait = c.done ? null : c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static bool Ready(Coroutine c) {
            if (c.frame == frame) return false;
            if (c.wait is WaitForSeconds) return Time.time >= c.until;
            return !(c.wait is Coroutine nested) || nested.done;
        }

        internal static void Load(int index) {
            foreach (var g in objects.Where(g => !g.keep).ToList()) Kill(g);
            active = index;
            pendingAwake = new List<Component>();
            scenes[index].build();
            var built = pendingAwake;
            pendingAwake = null;
            foreach (var c in built) Awaken(c);
        }

        internal static void Frame(float deltaTime) {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.NextFrame();
            // Physics steps once a frame, before Start, so a new behaviour can get a trigger
            // message before its Start; Unity calls Start first and steps physics on a fixed
            // timestep.
            Physics.Step();
            foreach (var b in Behaviours().Where(b => b.awoken && !b.started && b.enabled)) {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Behaviours().Where(b => b.started && b.enabled)) Call(b, "Update");
            foreach (var c in coroutines.ToList()) {
                if (!c.owner) c.done = true;
                else if (Ready(c)) Step(c);
                if (c.done) coroutines.Remove(c);
            }
            foreach (var s in Live().SelectMany(g => g.components).OfType<AudioSource>().ToList()) s.Advance(deltaTime);
            while (doomed.Count > 0) {
                var o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
            if (pendingScene is int next) {
                pendingScene = null;
                Load(next);
            }
        }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Buttons and the mouse as the host holds them; Down and Up are true on the frame of the change.</summary>
    public static class Input {
        internal static readonly Dictionary<string, float> held = new Dictionary<string, float>();
        static HashSet<string> before = new HashSet<string>(), now = new HashSet<string>();

        public static Vector3 mousePosition { get; internal set; }
        internal static void NextFrame() {
            before = now;
            now = new HashSet<string>(held.Keys);
        }
        /// <summary>
        /// An unknown button gives false and an unknown axis 0, and an axis reads whatever number
        /// the host pressed it with, where Unity throws ArgumentException for a name its Input
        /// Manager lacks.
        /// </summary>
        public static bool GetButton(string buttonName) => now.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => now.Contains(buttonName) && !before.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !now.Contains(buttonName) && before.Contains(buttonName);
        public static float GetAxisRaw(string axisName) => held.TryGetValue(axisName, out var v) ? v : 0;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager {
        public static int sceneCountInBuildSettings => Engine.scenes.Count;
        public static Scene GetActiveScene() => new Scene { name = Engine.scenes[Engine.active].name, buildIndex = Engine.active };
        /// <summary>
        /// A name not in the list gives index -1, so the frame's end clears the scene and then
        /// fails on scenes[-1], where Unity logs an error and keeps the current scene.
        /// </summary>
        public static void LoadScene(string sceneName) => LoadScene(Engine.scenes.FindIndex(s => s.name == sceneName));
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
