// Stand-in for Unity's physics: Physics.Raycast against BoxColliders, and plain 2D bodies
// (Rigidbody2D moved by gravity and velocity, Box/CircleCollider2D) that send OnTriggerEnter2D or
// OnCollisionEnter2D when two colliders start to overlap. No collision response, no joints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { Collide }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;

        /// <summary>The nearest box along the ray; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (BoxCollider box in SceneManagement.SceneManager.AllComponents<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 c = box.transform.TransformPoint(box.center);
                Vector3 s = box.transform.lossyScale;
                Vector3 half = new Vector3(Math.Abs(box.size.x * s.x), Math.Abs(box.size.y * s.y), Math.Abs(box.size.z * s.z)) / 2f;
                if (Enter(origin, direction, c - half, c + half, out float t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { collider = box };
                }
            }
            return found;
        }

        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9f)
                {
                    if (oo[i] < lo[i] || oo[i] > hi[i]) { enter = 0; return false; }
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            enter = tMin;
            return tMin <= tMax && tMin >= 0;
        }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Bat" };

        /// <summary>The built-in layers and the project's own ("Bat"); -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool isKinematic;
        [NonSerialized] internal Vector2 force;

        public void AddForce(Vector2 f) { force += f; }

        public void AddForceAtPosition(Vector2 f, Vector2 position) { force += f; }
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        internal ContactPoint2D contact;
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public ContactPoint2D GetContact(int index) { return contact; }
    }

    public class SpringJoint2D : Component
    {
        public float distance = 1f;
    }

    public class HingeJoint2D : Component
    {
        public bool useMotor;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        /// <summary>The project's layer collision matrix: colliders on these layers never meet.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            (int, int) key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key);
            else ignored.Remove(key);
        }

        internal static void Reset() { touching.Clear(); }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in SceneManagement.SceneManager.AllComponents<Rigidbody2D>())
            {
                if (!rb.isKinematic)
                {
                    rb.velocity += (rb.force / rb.mass + gravity * rb.gravityScale) * dt;
                    rb.transform.position += (Vector3)(rb.velocity * dt);
                }
                rb.force = Vector2.zero;
            }
            List<Collider2D> colliders = SceneManagement.SceneManager.AllComponents<Collider2D>().FindAll(c => c.enabled);
            Dictionary<Collider2D, Rigidbody2D> bodies = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D c in colliders) bodies[c] = c.attachedRigidbody;
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = bodies[a], rb = bodies[b];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    if (ignored.Contains((Math.Min(la, lb), Math.Max(la, lb))) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add((a, b));
                }
            }
            touching.Clear();
            touching.UnionWith(now);
            foreach ((Collider2D a, Collider2D b) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Vector2 point = (a.Center + b.Center) / 2f;
                    Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, rigidbody = bodies[b], contact = new ContactPoint2D { point = point } });
                    Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, rigidbody = bodies[a], contact = new ContactPoint2D { point = point } });
                }
            }
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (Component c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken) Engine.Call(mb, message, arg);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
                return (ca.Center - cb.Center).magnitude < ca.WorldRadius + cb.WorldRadius;
            if (a is BoxCollider2D ba && b is BoxCollider2D bb)
            {
                Vector2 d = ba.Center - bb.Center, h = ba.Half + bb.Half;
                return Math.Abs(d.x) < h.x && Math.Abs(d.y) < h.y;
            }
            CircleCollider2D circle = a as CircleCollider2D ?? b as CircleCollider2D;
            BoxCollider2D box = a as BoxCollider2D ?? b as BoxCollider2D;
            if (circle == null || box == null) return false;
            Vector2 c = circle.Center, bc = box.Center, half = box.Half;
            Vector2 nearest = new Vector2(Mathf.Clamp(c.x, bc.x - half.x, bc.x + half.x), Mathf.Clamp(c.y, bc.y - half.y, bc.y + half.y));
            return (c - nearest).magnitude < circle.WorldRadius;
        }
    }
}
