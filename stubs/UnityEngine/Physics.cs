// Stand-in for the Unity engine: plain 2D physics. Colliders are axis-aligned boxes (a circle by
// its box when two colliders meet, a polygon by its points' box), Rigidbody2D integrates gravity
// and forces, and each fixed step sends the trigger and collision messages. What Unity reads from
// the project's settings and assets is set by the scene builders: the layer collision matrix and
// a collider's friction (its PhysicsMaterial2D). Also the 3D colliders the scripts read (enabled,
// bounds) and the mouse pick the engine asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>Plain: a collider without one has no friction.</summary>
        public PhysicsMaterial2D sharedMaterial;

        /// <summary>The nearest Rigidbody2D on this object or a parent.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                Vector2 min, max;
                GetBox(out min, out max);
                Vector3 center = new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, transform.position.z);
                return new Bounds(center, new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        /// <summary>False while the collider is off, its object inactive or its body not simulated.</summary>
        public bool OverlapPoint(Vector2 point) { return IsLive && DistanceTo(point) <= 0f; }

        internal bool IsLive
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        /// <summary>The world axis-aligned box of the shape.</summary>
        internal virtual void GetBox(out Vector2 min, out Vector2 max)
        {
            min = max = transform.TransformPoint(offset);
        }

        /// <summary>How far a world point lies outside the shape (0 inside).</summary>
        internal virtual float DistanceTo(Vector2 point)
        {
            Vector2 min, max;
            GetBox(out min, out max);
            float dx = Mathf.Max(Mathf.Max(min.x - point.x, point.x - max.x), 0f);
            float dy = Mathf.Max(Mathf.Max(min.y - point.y, point.y - max.y), 0f);
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>The box around local points, each moved by offset and taken to world space.</summary>
        internal void BoxOf(Vector2[] localPoints, out Vector2 min, out Vector2 max)
        {
            Transform t = transform;
            min = max = t.TransformPoint(offset);
            for (int i = 0; i < localPoints.Length; i++)
            {
                Vector2 p = t.TransformPoint(localPoints[i] + offset);
                if (i == 0) { min = max = p; continue; }
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
        }
    }

    /// <summary>Plain: only the friction that slows a body sliding along a collider.</summary>
    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            float x = size.x * 0.5f, y = size.y * 0.5f;
            BoxOf(new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(-x, y), new Vector2(x, y) }, out min, out max);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        Vector2 WorldCenter { get { return transform.TransformPoint(offset); } }

        float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            }
        }

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c = WorldCenter;
            float r = WorldRadius;
            min = new Vector2(c.x - r, c.y - r);
            max = new Vector2(c.x + r, c.y + r);
        }

        internal override float DistanceTo(Vector2 point) { return Mathf.Max((point - WorldCenter).magnitude - WorldRadius, 0f); }
    }

    /// <summary>Plain: the shape is its points' axis-aligned box.</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override void GetBox(out Vector2 min, out Vector2 max) { BoxOf(points, out min, out max); }
    }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public float gravityScale = 1f;
        public float mass = 1f;
        public float drag;
        public bool simulated = true;

        [NonSerialized] Vector2 _Velocity;
        [NonSerialized] Vector2 _Force;
        [NonSerialized] bool _Sleeping;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 velocity
        {
            get { return _Velocity; }
            set
            {
                _Velocity = value;
                if (value.sqrMagnitude > 0f) _Sleeping = false;
            }
        }

        /// <summary>Kept for the scripts that read and clear it; rotation is not simulated.</summary>
        [field: NonSerialized] public float angularVelocity { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Force: applied over the next fixed step; Impulse: a change of speed at once.
        /// Only a dynamic body takes forces; it wakes.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            _Sleeping = false;
            if (mode == ForceMode2D.Impulse) _Velocity += force / Mass;
            else _Force += force;
        }

        /// <summary>Plain: as AddForce; the spin it would give is not simulated.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }

        /// <summary>A sleeping body does not move and reports no contacts until woken.</summary>
        public void Sleep()
        {
            _Sleeping = true;
            _Velocity = Vector2.zero;
            angularVelocity = 0f;
            _Force = Vector2.zero;
        }

        public void WakeUp() { _Sleeping = false; }

        public bool IsSleeping() { return _Sleeping; }

        float Mass { get { return Mathf.Max(mass, 0.0001f); } }

        internal bool IsDynamic { get { return bodyType == RigidbodyType2D.Dynamic; } }

        internal bool IsMoving { get { return IsDynamic && simulated && !_Sleeping && gameObject.activeInHierarchy; } }

        internal void Integrate(float dt)
        {
            _Velocity += (Physics2D.gravity * gravityScale + _Force / Mass) * dt;
            _Force = Vector2.zero;
            if (drag > 0f) _Velocity *= 1f / (1f + drag * dt);
            transform.position += (Vector3)(_Velocity * dt);
        }
    }

    /// <summary>What a collision message tells each side: the other collider, its object and body.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, GameObject gameObject, Rigidbody2D rigidbody)
        {
            this.collider = collider;
            this.gameObject = gameObject;
            this.rigidbody = rigidbody;
        }

        public Collider2D collider { get; }
        public GameObject gameObject { get; }
        public Rigidbody2D rigidbody { get; }
    }

    /// <summary>3D collider: only enabled, bounds, and the mouse pick (by its bounds in x/y).</summary>
    public class Collider : Behaviour
    {
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 half = size * 0.5f;
                Vector3 first = transform.TransformPoint(center - half);
                Bounds b = new Bounds(first, Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                    b.Encapsulate(transform.TransformPoint(center + corner));
                }
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)), Mathf.Abs(s.z));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public static class Physics2D
    {
        /// <summary>Bodies and colliders meeting closer than this still count as touching, so a
        /// body resting on another keeps getting Stay.</summary>
        const float ContactSlack = 0.01f;

        static Vector2 _Gravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get { return _Gravity; } set { _Gravity = value; } }

        static readonly bool[,] _IgnoredLayers = new bool[32, 32];

        /// <summary>The project's layer collision matrix: colliders on two ignored layers neither push
        /// each other nor report contacts.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _IgnoredLayers[layer1, layer2] = ignore;
            _IgnoredLayers[layer2, layer1] = ignore;
        }

        static bool Ignored(Shape a, Shape b) { return _IgnoredLayers[a.Col.gameObject.layer, b.Col.gameObject.layer]; }

        /// <summary>Live colliders within radius of the point (triggers included), by increasing z.
        /// A negative radius (a mirrored scale times a radius) counts as its size.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            float r = Mathf.Abs(radius);
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Engine.FindAll<Collider2D>())
            {
                if (c.IsLive && c.DistanceTo(point) <= r) found.Add(c);
            }
            return found.OrderBy(c => c.transform.position.z).ToArray();
        }

        /// <summary>The object of the nearest (smallest z) enabled collider, 2D or 3D, under a world
        /// point, triggers included; null if none. Used by the engine for mouse messages.</summary>
        internal static GameObject PickAt(Vector2 worldPoint)
        {
            GameObject best = null;
            float bestZ = float.PositiveInfinity;
            foreach (Collider2D c in Engine.FindAll<Collider2D>())
            {
                float z = c.transform.position.z;
                if (z < bestZ && c.OverlapPoint(worldPoint)) { best = c.gameObject; bestZ = z; }
            }
            foreach (Collider c in Engine.FindAll<Collider>())
            {
                if (!c.enabled) continue;
                float z = c.transform.position.z;
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                if (z < bestZ && worldPoint.x >= min.x && worldPoint.x <= max.x && worldPoint.y >= min.y && worldPoint.y <= max.y)
                {
                    best = c.gameObject;
                    bestZ = z;
                }
            }
            return best;
        }

        // ---- the fixed step ----------------------------------------------------------------------

        /// <summary>A live collider with its body and world box for this step. Rank is the body's
        /// place in the push order if it moves this step, else -1.</summary>
        class Shape
        {
            public Collider2D Col;
            public Rigidbody2D Body;
            public bool Trigger, Dynamic, Sleeping;
            public float Friction;
            public int Rank = -1;
            public Vector2 Min, Max;
        }

        /// <summary>Two colliders that touched, with what the messages need if one is destroyed.</summary>
        class Contact
        {
            public Collider2D A, B;
            public GameObject GoA, GoB;
            public Rigidbody2D BodyA, BodyB;
            public bool Trigger;
            public int Step;
        }

        /// <summary>A pair of colliders in either order, compared by reference.</summary>
        struct Key : IEquatable<Key>
        {
            readonly Collider2D _A, _B;
            public Key(Collider2D a, Collider2D b) { _A = a; _B = b; }
            public bool Equals(Key o)
            {
                return (ReferenceEquals(_A, o._A) && ReferenceEquals(_B, o._B)) || (ReferenceEquals(_A, o._B) && ReferenceEquals(_B, o._A));
            }
            public override bool Equals(object o) { return o is Key k && Equals(k); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(_A) ^ RuntimeHelpers.GetHashCode(_B); }
        }

        static readonly Dictionary<Key, Contact> _Contacts = new Dictionary<Key, Contact>();
        static int _Step;

        /// <summary>One fixed step: moves dynamic bodies, pushes them out of solid colliders, then
        /// sends Enter/Stay/Exit for the touching pairs.</summary>
        internal static void Simulate(float dt)
        {
            // Bodies furthest along gravity are placed first, so stacks rest on what is below them.
            List<Rigidbody2D> moving = new List<Rigidbody2D>();
            foreach (Rigidbody2D body in Engine.FindAll<Rigidbody2D>())
            {
                if (!body.IsMoving) continue;
                body.Integrate(dt);
                moving.Add(body);
            }
            Vector2 g = gravity;
            moving.Sort((a, b) => Vector2.Dot(b.position, g).CompareTo(Vector2.Dot(a.position, g)));
            Dictionary<Rigidbody2D, int> rank = new Dictionary<Rigidbody2D, int>();
            for (int i = 0; i < moving.Count; i++) rank[moving[i]] = i;

            List<Shape> shapes = new List<Shape>();
            foreach (Collider2D c in Engine.FindAll<Collider2D>())
            {
                if (!c.enabled) continue;
                Rigidbody2D body = c.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                Shape s = new Shape { Col = c, Body = body, Trigger = c.isTrigger, Friction = c.sharedMaterial != null ? c.sharedMaterial.friction : 0f };
                if (body != null)
                {
                    s.Dynamic = body.IsDynamic;
                    s.Sleeping = body.IsSleeping();
                    if (!rank.TryGetValue(body, out s.Rank)) s.Rank = -1;
                }
                c.GetBox(out s.Min, out s.Max);
                shapes.Add(s);
            }

            PushOut(moving, shapes);
            FindContacts(shapes);
        }

        /// <summary>Each moving body, in rank order, leaves the solid colliders it overlaps along the
        /// shallow axis and loses its speed into them. It yields to still colliders and to moving
        /// bodies already placed (lower rank).</summary>
        static void PushOut(List<Rigidbody2D> moving, List<Shape> shapes)
        {
            List<Shape>[] own = new List<Shape>[moving.Count];
            for (int r = 0; r < own.Length; r++) own[r] = new List<Shape>();
            List<Shape> solids = new List<Shape>();
            foreach (Shape s in shapes)
            {
                if (s.Rank >= 0) own[s.Rank].Add(s);
                if (!s.Trigger) solids.Add(s);
            }
            // Still colliders come last: a body moved out of another body is never left inside one.
            solids = solids.OrderBy(s => s.Rank < 0).ToList();
            for (int r = 0; r < own.Length; r++)
            {
                Rigidbody2D body = moving[r];
                foreach (Shape mine in own[r])
                {
                    if (mine.Trigger) continue;
                    foreach (Shape other in solids)
                    {
                        if (other.Rank >= r || ReferenceEquals(other.Body, body) || Ignored(mine, other)) continue;
                        if (mine.Max.x <= other.Min.x || other.Max.x <= mine.Min.x || mine.Max.y <= other.Min.y || other.Max.y <= mine.Min.y) continue;
                        Vector2 shift = Separation(mine, other, body);
                        body.transform.position += (Vector3)shift;
                        foreach (Shape s in own[r]) { s.Min += shift; s.Max += shift; }
                    }
                }
            }
        }

        /// <summary>The move that takes overlapping box a out of box b along the axis of least
        /// overlap; the body's speed into b along that axis is dropped, and friction (the larger of
        /// the two) takes up to its share of that speed off the speed along b.</summary>
        static Vector2 Separation(Shape a, Shape b, Rigidbody2D body)
        {
            float dx = Mathf.Min(a.Max.x, b.Max.x) - Mathf.Max(a.Min.x, b.Min.x);
            float dy = Mathf.Min(a.Max.y, b.Max.y) - Mathf.Max(a.Min.y, b.Min.y);
            float friction = Mathf.Max(a.Friction, b.Friction);
            Vector2 v = body.velocity;
            if (dx < dy)
            {
                float side = a.Min.x + a.Max.x < b.Min.x + b.Max.x ? -1f : 1f;
                if (v.x * side < 0f) body.velocity = new Vector2(0f, Mathf.MoveTowards(v.y, 0f, friction * Mathf.Abs(v.x)));
                return new Vector2(dx * side, 0f);
            }
            float up = a.Min.y + a.Max.y < b.Min.y + b.Max.y ? -1f : 1f;
            if (v.y * up < 0f) body.velocity = new Vector2(Mathf.MoveTowards(v.x, 0f, friction * Mathf.Abs(v.y)), 0f);
            return new Vector2(0f, dy * up);
        }

        /// <summary>Touching pairs (boxes within the contact slack), found by a sweep along x.</summary>
        static void FindContacts(List<Shape> shapes)
        {
            _Step++;
            List<KeyValuePair<Contact, string>> messages = new List<KeyValuePair<Contact, string>>();
            shapes.Sort((a, b) => a.Min.x.CompareTo(b.Min.x));
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape a = shapes[i];
                for (int j = i + 1; j < shapes.Count && shapes[j].Min.x <= a.Max.x + ContactSlack; j++)
                {
                    Shape b = shapes[j];
                    if (a.Body == null && b.Body == null) continue;
                    if (ReferenceEquals(a.Body, b.Body) || a.Sleeping || b.Sleeping || Ignored(a, b)) continue;
                    bool trigger = a.Trigger || b.Trigger;
                    // As in Unity, a collision (not a trigger) needs a dynamic body on one side.
                    if (!trigger && !a.Dynamic && !b.Dynamic) continue;
                    if (Mathf.Min(a.Max.y, b.Max.y) - Mathf.Max(a.Min.y, b.Min.y) < -ContactSlack) continue;

                    Key key = new Key(a.Col, b.Col);
                    Contact c;
                    if (!_Contacts.TryGetValue(key, out c))
                    {
                        c = new Contact { A = a.Col, B = b.Col, Trigger = trigger };
                        _Contacts[key] = c;
                        messages.Add(Message(c, "Enter"));
                    }
                    else if (c.Trigger != trigger)
                    {
                        messages.Add(Message(c, "Exit"));
                        c.Trigger = trigger;
                        messages.Add(Message(c, "Enter"));
                    }
                    else
                    {
                        messages.Add(Message(c, "Stay"));
                    }
                    bool same = ReferenceEquals(c.A, a.Col);
                    c.Step = _Step;
                    c.GoA = c.A.gameObject;
                    c.GoB = c.B.gameObject;
                    c.BodyA = same ? a.Body : b.Body;
                    c.BodyB = same ? b.Body : a.Body;
                }
            }

            List<Key> ended = new List<Key>();
            foreach (var entry in _Contacts)
            {
                Contact c = entry.Value;
                if (c.Step == _Step) continue;
                // A pair with a sleeping body is held as it was until the body wakes.
                bool held = c.A != null && c.B != null && c.A.IsLive && c.B.IsLive && ((c.BodyA != null && c.BodyA.IsSleeping()) || (c.BodyB != null && c.BodyB.IsSleeping()));
                if (held) continue;
                ended.Add(entry.Key);
                messages.Add(Message(c, "Exit"));
            }
            foreach (Key key in ended) _Contacts.Remove(key);

            foreach (var m in messages) Send(m.Key, m.Value);
        }

        static KeyValuePair<Contact, string> Message(Contact c, string phase)
        {
            return new KeyValuePair<Contact, string>(c, (c.Trigger ? "OnTrigger" : "OnCollision") + phase + "2D");
        }

        static void Send(Contact c, string name)
        {
            bool trigger = name.StartsWith("OnTrigger", StringComparison.Ordinal);
            SendSide(c.A, c.BodyA, name, trigger ? (object)c.B : new Collision2D(c.B, c.GoB, c.BodyB));
            SendSide(c.B, c.BodyB, name, trigger ? (object)c.A : new Collision2D(c.A, c.GoA, c.BodyA));
        }

        /// <summary>To the collider's object and, for a compound body, the body's object too; a
        /// destroyed collider hears nothing.</summary>
        static void SendSide(Collider2D self, Rigidbody2D body, string name, object arg)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            go.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(name, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
