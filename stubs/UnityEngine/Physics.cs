// Stand-in for Unity's 2D physics (UnityEngine): axis-aligned boxes, gravity, solid contacts with friction, triggers, ray and box casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    /// <summary>
    /// Bodies here carry no mass, drag or angular velocity, so forces go straight into velocity as
    /// if every mass were 1 and nothing ever spins, whereas a Unity Rigidbody2D has all three.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 f) => force += f;
        internal bool Frozen(RigidbodyConstraints2D axis) => (constraints & axis) != 0;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The nearest Rigidbody2D on this object or a parent; null for a static collider.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal virtual Vector2 Size => Vector2.zero;

        /// <summary>
        /// A rotated object keeps this unrotated box, unlike Unity, where a BoxCollider2D turns
        /// with its transform.
        /// </summary>
        internal (Vector2 min, Vector2 max) Box
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
                Vector2 half = new Vector2(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y)) / 2;
                return (c - half, c + half);
            }
        }

        internal bool Active => !destroyed && enabled && gameObject.activeInHierarchy && gameObject.inScene;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public Vector2 relativeVelocity;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Friction = 0.4f, Touch = 0.02f;
        internal static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        internal static void Step(float dt)
        {
            var components = Engine.Live().SelectMany(g => g.components).ToList();
            var colliders = components.OfType<Collider2D>().Where(c => c.Active).ToList();
            var bodies = components.OfType<Rigidbody2D>().Where(b => !b.destroyed).ToList();
            foreach (var p in components.OfType<ParticleSystem>().Where(p => p.collisionsPending && !p.destroyed))
            {
                p.collisionsPending = false;
                foreach (var c in colliders.Where(c => c.gameObject != p.gameObject && !c.isTrigger && Distance(c, p.transform.position) <= p.reach))
                    Engine.Send(c.gameObject, "OnParticleCollision", p.gameObject);
            }
            var before = new Dictionary<Rigidbody2D, Vector2>();
            foreach (var b in bodies)
            {
                if (!b.Frozen(RigidbodyConstraints2D.FreezePosition))
                    b.velocity += (gravity * b.gravityScale + b.force) * dt;
                b.force = Vector2.zero;
                if (b.Frozen(RigidbodyConstraints2D.FreezePositionX)) b.velocity.x = 0;
                if (b.Frozen(RigidbodyConstraints2D.FreezePositionY)) b.velocity.y = 0;
                b.position += b.velocity * dt;
                before[b] = b.velocity;
            }

            var pairs = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (ra, rb) = (colliders[i].attachedRigidbody, colliders[j].attachedRigidbody);
                    if ((ra != null || rb != null) && ra != rb) pairs.Add((colliders[i], colliders[j]));
                }

            for (int iteration = 0; iteration < 3; iteration++)
                foreach (var (a, b) in pairs.Where(p => !p.a.isTrigger && !p.b.isTrigger)) Separate(a, b);

            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            foreach (var (a, b) in pairs)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                var (ox, oy) = Overlap(a, b);
                if (trigger ? ox > 0 && oy > 0 : ox > -Touch && oy > -Touch) now[(a, b)] = trigger;
            }

            foreach (var ended in contacts.Where(p => !now.TryGetValue(p.Key, out var t) || t != p.Value).ToList())
            {
                contacts.Remove(ended.Key);
                Notify(ended.Key.Item1, ended.Key.Item2, ended.Value, false, before);
            }
            foreach (var started in now.Where(p => !contacts.ContainsKey(p.Key)).ToList())
            {
                contacts[started.Key] = started.Value;
                Notify(started.Key.Item1, started.Key.Item2, started.Value, true, before);
            }
        }

        static (float x, float y) Overlap(Collider2D a, Collider2D b)
        {
            var (amin, amax) = a.Box;
            var (bmin, bmax) = b.Box;
            return (Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x), Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y));
        }

        static float Distance(Collider2D c, Vector2 point)
        {
            var (min, max) = c.Box;
            return (point - new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y))).magnitude;
        }

        static bool Moves(Rigidbody2D body) => body != null && !body.Frozen(RigidbodyConstraints2D.FreezePosition);

        /// <summary>Pushes bodies out along the axis of least overlap and takes away their speed into the surface.</summary>
        static void Separate(Collider2D a, Collider2D b)
        {
            var (ox, oy) = Overlap(a, b);
            if (ox <= 0 || oy <= 0) return;
            var (ra, rb) = (a.attachedRigidbody, b.attachedRigidbody);
            bool ma = Moves(ra), mb = Moves(rb);
            if (!ma && !mb) return;
            Vector2 d = (Vector2)(a.Box.min + a.Box.max) / 2 - (b.Box.min + b.Box.max) / 2;
            // Centres level on an axis: the moving body goes up, or right.
            if (d.x == 0) d.x = ma ? 1 : -1;
            if (d.y == 0) d.y = ma ? 1 : -1;
            Vector2 normal = ox < oy ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
            float depth = Math.Min(ox, oy), share = ma && mb ? 0.5f : 1;
            if (ma) Push(ra, normal, depth * share);
            if (mb) Push(rb, -normal, depth * share);
        }

        static void Push(Rigidbody2D body, Vector2 normal, float depth)
        {
            body.position += normal * depth;
            float into = body.velocity.x * normal.x + body.velocity.y * normal.y;
            if (into >= 0) return;
            body.velocity -= normal * into;
            if (normal.y > 0)
            {
                float slow = Math.Min(Math.Abs(body.velocity.x), -into * Friction);
                body.velocity.x -= Math.Sign(body.velocity.x) * slow;
            }
        }

        static void Notify(Collider2D a, Collider2D b, bool trigger, bool enter, Dictionary<Rigidbody2D, Vector2> before)
        {
            // Only Enter and Exit messages are sent; Unity also sends OnCollisionStay2D and
            // OnTriggerStay2D on every step while a contact lasts.
            string message = (trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter2D" : "Exit2D");
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (self.destroyed) continue;
                object arg = other;
                if (!trigger) arg = Collision(self, other, before);
                foreach (var g in Receivers(self)) Engine.Send(g, message, arg);
            }
        }

        static IEnumerable<GameObject> Receivers(Collider2D c)
        {
            yield return c.gameObject;
            var body = c.attachedRigidbody;
            if (body != null && body.gameObject != c.gameObject) yield return body.gameObject;
        }

        static Collision2D Collision(Collider2D self, Collider2D other, Dictionary<Rigidbody2D, Vector2> before)
        {
            var (smin, smax) = self.Box;
            var (omin, omax) = other.Box;
            float x0 = Math.Max(smin.x, omin.x), x1 = Math.Min(smax.x, omax.x), y0 = Math.Max(smin.y, omin.y), y1 = Math.Min(smax.y, omax.y);
            ContactPoint2D[] points;
            if (x1 - x0 > y1 - y0)
            {
                float y = (smin.y + smax.y) / 2 > (omin.y + omax.y) / 2 ? smin.y : smax.y;
                points = new[] { new ContactPoint2D { point = new Vector2(x0, y) }, new ContactPoint2D { point = new Vector2(x1, y) } };
            }
            else
            {
                float x = (smin.x + smax.x) / 2 > (omin.x + omax.x) / 2 ? smin.x : smax.x;
                points = new[] { new ContactPoint2D { point = new Vector2(x, y0) }, new ContactPoint2D { point = new Vector2(x, y1) } };
            }
            Vector2 Velocity(Collider2D c) => c.attachedRigidbody is Rigidbody2D r ? (before.TryGetValue(r, out var v) ? v : r.velocity) : Vector2.zero;
            return new Collision2D { collider = other, contacts = points, relativeVelocity = Velocity(other) - Velocity(self) };
        }

        /// <summary>
        /// The default mask of -1 lets the ray hit every layer, while Unity's default mask leaves
        /// out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
            => BoxCastAll(origin, Vector2.zero, 0, direction, distance, layerMask).FirstOrDefault();

        /// <summary>Every box met by a box swept along the direction, nearest first; the angle is ignored.</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Engine.Live().SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.Active && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                var (min, max) = c.Box;
                min -= size / 2;
                max += size / 2;
                float enter = 0, exit = distance;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Math.Abs(d) < 1e-6f) { miss = o < lo || o > hi; continue; }
                    float t0 = (lo - o) / d, t1 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                if (!miss && enter <= exit) hits.Add(new RaycastHit2D { collider = c, distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
