// Stand-in for Unity's physics (engine stand-in; no Unity here), plain: box colliders in 2D and 3D,
// raycasts by layer mask, trigger enter/exit messages, bodies moved by their velocity each fixed step,
// and a CharacterController whose ground is y = 0. No solver: a dynamic 2D body with its own solid
// collider is stopped, axis by axis, by other objects' solid colliders; a 3D body on the ground
// (y = 0) loses its horizontal speed to friction. Nothing else collides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>The box in local space, before the transform.</summary>
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>As in Unity, empty at the origin while the collider is disabled or its object inactive.</summary>
        public Bounds bounds => Live ? PhysicsWorld.WorldBox(transform, LocalBox) : default;

        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// In this stub a sphere is a box with sides of 2 × radius, so ray and trigger tests near
        /// its corners count as hits; Unity tests a true sphere.
        /// </summary>
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2f);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// The capsule here is an upright box, radius × 2 wide and height tall, always along local
        /// y; Unity tests a rounded capsule whose axis can be chosen.
        /// </summary>
        internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2f, height, radius * 2f));
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Only the mesh's bounds box counts in this stub; Unity's mesh collider tests the mesh's
        /// triangles.
        /// </summary>
        internal override Bounds LocalBox => sharedMesh != null ? sharedMesh.bounds : base.LocalBox;
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get; set; }
        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public Vector3 angularVelocity { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: linearVelocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: linearVelocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: linearVelocity += force / mass; break;
                default: linearVelocity += force; break;
            }
        }

        /// <summary>
        /// The transform moves at once in this stub; Unity's MovePosition moves the body during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    /// <summary>Moves by what it is asked; the ground is the plane y = 0 under its bottom.</summary>
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        internal override Bounds LocalBox => new Bounds(center, new Vector3(radius * 2f, height, radius * 2f));

        /// <summary>
        /// Only the plane y = 0 stops the move in this stub, so Sides and Above are never set;
        /// Unity's Move sweeps the capsule against the scene's colliders and can report any of the
        /// flags.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 target = start + motion;
            float bottomOffset = center.y - height / 2f;
            collisionFlags = CollisionFlags.None;
            if (target.y + bottomOffset <= 0f)
            {
                target.y = -bottomOffset;
                collisionFlags = CollisionFlags.Below;
            }
            isGrounded = collisionFlags == CollisionFlags.Below;
            transform.position = target;
            velocity = Time.deltaTime > 0f ? (target - start) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
            => Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in PhysicsWorld.All<Collider>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                // Each collider is tested as its world-aligned bounds box, so a rotated or round
                // collider is hit where its box is; Unity tests the collider's real shape.
                if (!PhysicsWorld.RayBox(origin, dir, c.bounds, out float distance, out Vector3 normal) || distance > best) continue;
                best = distance;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = distance, point = origin + dir * distance, normal = normal };
            }
            return found;
        }

        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            var pair = PhysicsWorld.Pair(a, b);
            // In this stub only trigger messages read this set, because no 3D collider blocks
            // another; in Unity an ignored pair also stops solid contact.
            if (ignore) PhysicsWorld.Ignored.Add(pair);
            else PhysicsWorld.Ignored.Remove(pair);
        }
    }

    public class Collider2D : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal virtual Vector2 LocalSize => Vector2.one;
        public Bounds bounds => PhysicsWorld.WorldBox(transform, new Bounds(offset, new Vector3(LocalSize.x, LocalSize.y, 0f)));
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy && (attachedRigidbody == null || attachedRigidbody.simulated);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalSize => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// A circle is a square with sides of 2 × radius in this stub; Unity tests a true circle.
        /// </summary>
        internal override Vector2 LocalSize => Vector2.one * radius * 2f;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
        internal override Vector2 LocalSize => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        public Vector2 velocity { get => linearVelocity; set => linearVelocity = value; }
        public float angularVelocity { get; set; }
        public bool simulated { get; set; } = true;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public RigidbodyType2D bodyType { get; set; }
        public float mass { get; set; } = 1f;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// The position changes at once here; in Unity the body moves there during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector2 target) => position = target;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static partial class Physics2D
    {
        /// <summary>Triggers are hit, and a ray that starts inside a collider hits it at once (Unity's defaults).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D result = default;
            Vector3 dir = ((Vector3)direction).normalized;
            float best = distance;
            foreach (Collider2D c in PhysicsWorld.All<Collider2D>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds box = c.bounds;
                box.center = new Vector3(box.center.x, box.center.y, 0f);
                box.size = new Vector3(box.size.x, box.size.y, 1f);
                if (box.Contains(new Vector3(origin.x, origin.y, 0f)))
                {
                    result = new RaycastHit2D { collider = c, distance = 0f, point = origin, normal = -(Vector2)dir };
                    best = 0f;
                    continue;
                }
                if (!PhysicsWorld.RayBox(new Vector3(origin.x, origin.y, 0f), dir, box, out float d, out Vector3 normal) || d > best) continue;
                best = d;
                result = new RaycastHit2D { collider = c, distance = d, point = origin + (Vector2)(dir * d), normal = normal };
            }
            return result;
        }
    }

    /// <summary>The fixed step: bodies move by their velocity, then trigger contacts are compared with the last step's.</summary>
    internal static class PhysicsWorld
    {
        /// <summary>The sliding friction of Unity's default physics material.</summary>
        private const float GroundFriction = 0.6f;
        internal static readonly HashSet<(int, int)> Ignored = new HashSet<(int, int)>();
        private static HashSet<(Component, Component)> contacts = new HashSet<(Component, Component)>();

        internal static (int, int) Pair(Component a, Component b)
            => a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());

        internal static IEnumerable<T> All<T>() where T : Component
            => World.Current.AllObjects.Where(g => !g.isPrefab).SelectMany(g => g.components).OfType<T>().ToList();

        internal static void ResetState()
        {
            Ignored.Clear();
            contacts = new HashSet<(Component, Component)>();
        }

        internal static void Forget(Component c)
        {
            foreach (var pair in contacts.Where(p => p.Item1 == c || p.Item2 == c).ToList()) contacts.Remove(pair);
        }

        internal static Bounds WorldBox(Transform t, Bounds local)
        {
            Vector3 min = Vector3.positiveInfinity, max = Vector3.negativeInfinity;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                Vector3 p = t.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            var box = new Bounds();
            box.SetMinMax(min, max);
            return box;
        }

        /// <summary>Slab test; a ray that starts inside a box does not hit it, as in Unity.</summary>
        internal static bool RayBox(Vector3 origin, Vector3 dir, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (box.Contains(origin)) return false;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = dir[axis], lo = box.min[axis], hi = box.max[axis];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Vector3.zero;
                    normal[axis] = d > 0 ? -1f : 1f;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            if (tMin < 0f) return false;
            distance = tMin;
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in All<Rigidbody2D>())
            {
                if (!body.destroyed && body.simulated && body.gameObject.activeInHierarchy && body.bodyType != RigidbodyType2D.Static)
                    Move2D(body, body.linearVelocity * dt);
            }
            foreach (Rigidbody body in All<Rigidbody>())
            {
                if (body.destroyed || body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                if (body.useGravity) body.linearVelocity += Physics.gravity * dt;
                Vector3 p = body.transform.position + body.linearVelocity * dt;
                if (p.y < 0f && body.transform.position.y >= 0f)
                {
                    p.y = 0f;
                    Vector3 flat = new Vector3(body.linearVelocity.x, 0f, body.linearVelocity.z);
                    body.linearVelocity = Vector3.MoveTowards(flat, Vector3.zero, GroundFriction * -Physics.gravity.y * dt);
                }
                body.transform.position = p;
            }
            var now = new HashSet<(Component, Component)>();
            var colliders2D = All<Collider2D>().Where(c => c.Live).ToList();
            for (int i = 0; i < colliders2D.Count; i++)
                for (int j = i + 1; j < colliders2D.Count; j++)
                    if (Touching2D(colliders2D[i], colliders2D[j])) now.Add(Ordered(colliders2D[i], colliders2D[j]));
            var colliders3D = All<Collider>().Where(c => c.Live).ToList();
            for (int i = 0; i < colliders3D.Count; i++)
                for (int j = i + 1; j < colliders3D.Count; j++)
                    if (Touching3D(colliders3D[i], colliders3D[j])) now.Add(Ordered(colliders3D[i], colliders3D[j]));
            var previous = contacts;
            contacts = now;
            foreach (var pair in previous.Where(p => !now.Contains(p)).ToList()) SendPair(pair, "Exit");
            foreach (var pair in now.Where(p => !previous.Contains(p)).ToList()) SendPair(pair, "Enter");
        }

        /// <summary>
        /// A dynamic body whose own object has a solid collider moves one axis at a time; an axis whose
        /// move would overlap another object's solid collider is not made and its speed is lost. Solids
        /// it already overlaps don't stop it, so it can move out of them.
        /// </summary>
        private static void Move2D(Rigidbody2D body, Vector2 motion)
        {
            Collider2D self = body.bodyType == RigidbodyType2D.Dynamic ? body.GetComponents<Collider2D>().FirstOrDefault(c => c.Live && !c.isTrigger) : null;
            if (self == null)
            {
                body.position += motion;
                return;
            }
            var solids = All<Collider2D>().Where(c => c.Live && !c.isTrigger && c.attachedRigidbody != body && !Overlap2D(self.bounds, c.bounds)).ToList();
            for (int axis = 0; axis < 2; axis++)
            {
                Vector3 before = body.transform.position;
                Vector2 step = Vector2.zero;
                step[axis] = motion[axis];
                body.position += step;
                if (!solids.Any(c => Overlap2D(self.bounds, c.bounds))) continue;
                body.transform.position = before;
                Vector2 velocity = body.linearVelocity;
                velocity[axis] = 0f;
                body.linearVelocity = velocity;
            }
        }

        private static bool Overlap2D(Bounds a, Bounds b) => a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

        private static (Component, Component) Ordered(Component a, Component b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

        private static bool Touching2D(Collider2D a, Collider2D b)
        {
            if (!a.isTrigger && !b.isTrigger) return false;
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (ra == null && rb == null || ra != null && ra == rb) return false;
            Bounds ba = a.bounds, bb = b.bounds;
            return ba.min.x <= bb.max.x && ba.max.x >= bb.min.x && ba.min.y <= bb.max.y && ba.max.y >= bb.min.y;
        }

        private static bool Touching3D(Collider a, Collider b)
        {
            if (!a.isTrigger && !b.isTrigger || Ignored.Contains(Pair(a, b))) return false;
            bool bodyA = a.attachedRigidbody != null || a is CharacterController, bodyB = b.attachedRigidbody != null || b is CharacterController;
            if (!bodyA && !bodyB) return false;
            return a.bounds.Intersects(b.bounds);
        }

        /// <summary>Each side's object (and its body's object) hears about the other, disabled scripts too, as in Unity.</summary>
        private static void SendPair((Component, Component) pair, string phase)
        {
            Send(pair.Item1, pair.Item2, phase);
            Send(pair.Item2, pair.Item1, phase);
        }

        private static void Send(Component self, Component other, string phase)
        {
            if (self.destroyed || other.destroyed && phase == "Enter") return;
            bool is2D = self is Collider2D;
            string message = "OnTrigger" + phase + (is2D ? "2D" : "");
            var targets = new List<GameObject> { self.gameObject };
            Component body = is2D ? (Component)((Collider2D)self).attachedRigidbody : ((Collider)self).attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject target in targets)
                foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
                    Messages.Send(mb, message, other);
        }
    }
}
