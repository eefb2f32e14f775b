// Stand-in for the Unity engine: box colliders, trigger and collision messages, raycasts, layers
// and an orthographic camera. Boxes are world-aligned; rigidbodies are not modelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Collider : Component {
        public bool isTrigger;
        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The axis-aligned box that encloses the collider's box as the object is placed, turned and scaled.</summary>
        internal override (Vector3 min, Vector3 max) Bounds {
            // Overlaps and raycasts use this enclosing box, so a box turned 45 degrees about y
            // reaches out to its corners on both axes, where Unity tests the turned box itself.
            get {
                var scale = transform.lossyScale;
                var r = transform.rotation;
                var c = transform.position + r * Vector3.Scale(center, scale);
                var h = Vector3.Scale(size, scale) / 2;
                Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
                var e = Abs(r * new Vector3(h.x, 0, 0)) + Abs(r * new Vector3(0, h.y, 0)) + Abs(r * new Vector3(0, 0, h.z));
                return (c - e, c + e);
            }
        }
    }

    public class Collision {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit {
        public Vector3 point { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct Ray {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct LayerMask {
        // The project's layer settings: Unity's built-in layers and the game's own Floor and Signal.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Floor", "Signal" };

        /// <summary>
        /// Bits are summed, so a repeated name counts twice (Floor, Floor gives 512) and an unknown
        /// name adds 1 &lt;&lt; 31, where Unity ORs the bits and skips unknown names.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << Array.IndexOf(names, n));
    }

    public static class Physics {
        const int DefaultRaycastLayers = ~(1 << 2);
        internal static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        static List<Collider> Colliders() => Engine.Live().SelectMany(g => g.components).OfType<Collider>().ToList();

        /// <summary>Sends the enter messages for pairs that begin to overlap and the trigger exits for pairs that part.</summary>
        internal static void Step() {
            var all = Colliders();
            var boxes = all.Select(c => c.Bounds).ToList();
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < all.Count; i++) {
                for (int j = i + 1; j < all.Count; j++) {
                    var (a, b) = (boxes[i], boxes[j]);
                    if (Enumerable.Range(0, 3).All(k => a.min[k] < b.max[k] && b.min[k] < a.max[k])) {
                        now[(all[i], all[j])] = all[i].isTrigger || all[j].isTrigger;
                    }
                }
            }
            var before = contacts;
            contacts = now;
            // Any overlapping pair gets messages here, with no Rigidbody needed, where Unity sends
            // them only if one of the two has a Rigidbody; no stay or collision exit messages are
            // sent.
            foreach (var pair in now.Keys.Where(p => !before.ContainsKey(p))) {
                if (now[pair]) Send(pair, "OnTriggerEnter", pair.Item2, pair.Item1);
                else Send(pair, "OnCollisionEnter", new Collision { collider = pair.Item2 }, new Collision { collider = pair.Item1 });
            }
            foreach (var pair in before.Where(p => p.Value && !now.ContainsKey(p.Key) && p.Key.Item1 && p.Key.Item2)) {
                Send(pair.Key, "OnTriggerExit", pair.Key.Item2, pair.Key.Item1);
            }
        }

        static void Send((Collider a, Collider b) pair, string message, object toA, object toB) {
            foreach (var c in pair.a.gameObject.components.ToList()) Engine.Call(c, message, toA);
            foreach (var c in pair.b.gameObject.components.ToList()) Engine.Call(c, message, toB);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        /// <summary>The nearest collider on a layer in the mask, triggers included; one that the ray starts inside is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            var nearest = maxDistance;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0)) {
                var (min, max) = c.Bounds;
                float enter = 0, exit = float.PositiveInfinity;
                bool inside = true;
                for (int i = 0; i < 3; i++) {
                    float o = ray.origin[i], d = ray.direction[i];
                    inside &= o >= min[i] && o <= max[i];
                    if (d == 0) {
                        if (o < min[i] || o > max[i]) exit = -1;
                        continue;
                    }
                    float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (!inside && enter <= exit && enter <= nearest) {
                    nearest = enter;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, collider = c };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
            return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
        }
    }

    /// <summary>An orthographic camera; its pixel size is the host's screen.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public int pixelWidth = 1600;
        public int pixelHeight = 1000;

        /// <summary>
        /// The first Camera found, where Unity's main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        float unitsPerPixel => 2 * orthographicSize / pixelHeight;

        public Ray ScreenPointToRay(Vector3 pos) {
            var offset = new Vector3((pos.x - pixelWidth / 2f) * unitsPerPixel, (pos.y - pixelHeight / 2f) * unitsPerPixel, 0);
            return new Ray(transform.position + transform.rotation * offset, transform.forward);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (unitsPerPixel * pixelWidth) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
        }
    }
}
