// Stand-in for the Unity engine: objects, components, transforms, cloning and the lifecycle.
// Written from what the game's scripts, prefabs, example host and tests call; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object {
        [NonSerialized] internal bool destroyed;
        [field: NonSerialized] public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return Engine.Clone(original, parent, (position, rotation));
        }
        public static void Destroy(Object obj) {
            if (obj) Engine.doomed.Add(obj);
        }
        /// <summary>
        /// Only this object is marked, so its children are still destroyed when a scene loads,
        /// where Unity keeps the whole hierarchy of a root object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            ((target as Component)?.gameObject ?? (GameObject)target).keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object {
            return Engine.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object {
        public int layer;
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool asset;
        internal bool keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        internal GameObject(string name, bool asset, bool withTransform) {
            this.name = name;
            this.asset = asset;
            if (!asset) Engine.objects.Add(this);
            if (withTransform) AddComponent(typeof(Transform), true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);
        internal Component AddComponent(Type type, bool awaken) {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is Transform t) {
                if (transform != null) {
                    t.position = transform.position;
                    t.rotation = transform.rotation;
                    t.localScale = transform.localScale;
                    t.parent = transform.parent;
                    components.Remove(transform);
                }
                transform = t;
            }
            components.Add(c);
            Engine.EmptyCollections(c);
            if (awaken) Engine.Awaken(c);
            return c;
        }
        /// <summary>
        /// A component destroyed on its own stays in the list, so GetComponent can return it,
        /// comparing equal to null, even when another of its type is live, where Unity removes a
        /// destroyed component.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
    }

    public class Component : Object {
        [field: NonSerialized] public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component {
        /// <summary>
        /// Setting enabled sends no OnEnable or OnDisable here, where Unity's enabled property
        /// sends them.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
    }

    /// <summary>World positions: a parent makes the hierarchy, and children don't follow it.</summary>
    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(localScale, parent.lossyScale);
        public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
