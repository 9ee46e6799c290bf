// Stand-in for the Unity engine's physics: sphere, box and capsule colliders, rigid bodies stepped with
// gravity and forces, push-out from solid colliders, ray casts and the trigger and collision messages.
// Plain geometry written for this project's scripts; not the engine's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rigid bodies are stepped with gravity and accumulated force, solid colliders are then pushed
    /// apart with friction, and the pairs touching in this step are compared with the last step's
    /// to send the enter, stay and exit messages; ray casts and overlaps go through the live
    /// colliders one by one.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezePosition = 14, FreezeAll = 126 }

    public struct Ray
    {
        public Vector3 origin { get; set; }
        Vector3 dir;
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 GetPoint(float d) => origin + dir * d;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
        public float separation { get; set; }
    }

    public class Collision
    {
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public ContactPoint[] contacts { get; internal set; }
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int i) => contacts[i];
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>
        /// Every name gives layer 0 in this stub, where Unity returns the named layer's index, or
        /// -1 for an unknown name.
        /// </summary>
        public static int NameToLayer(string name) => 0;
        /// <summary>
        /// Always the mask of all layers, whatever names are passed; Unity sets only the bits of
        /// the named layers.
        /// </summary>
        public static int GetMask(params string[] names) => ~0;
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size => extents * 2;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        internal bool Live => enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>The point of the collider nearest to p; p itself when it is inside.</summary>
        public abstract Vector3 ClosestPoint(Vector3 p);
        internal abstract bool Contains(Vector3 p);
        /// <summary>For a point inside: the nearest point of the surface and the outward normal there.</summary>
        internal abstract (Vector3 point, Vector3 normal) Exit(Vector3 p);
        internal abstract bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n);
        internal abstract Vector3 WorldCenter { get; }
        internal abstract float BoundRadius { get; }
        /// <summary>The collider as a swept sphere: a segment and a radius (a box is its inner sphere).</summary>
        internal abstract (Vector3 a, Vector3 b, float r) Swept { get; }
        /// <summary>
        /// An axis-aligned cube with a side of twice BoundRadius around the center, so for a box or
        /// a capsule it is larger than the tight box Unity reports.
        /// </summary>
        public Bounds bounds => new Bounds(WorldCenter, Vector3.one * BoundRadius * 2);

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));

        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            var m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc > 0 && b > 0) return false;
            float disc = b * b - cc;
            if (disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            n = (o + d * t - c).normalized;
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            if (len < 1e-10f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        float R => radius * MaxAbs(transform.lossyScale);
        internal override float BoundRadius => R;
        internal override (Vector3 a, Vector3 b, float r) Swept => (WorldCenter, WorldCenter, R);
        public override Vector3 ClosestPoint(Vector3 p) { var d = p - WorldCenter; return d.magnitude <= R ? p : WorldCenter + d.normalized * R; }
        internal override bool Contains(Vector3 p) => (p - WorldCenter).magnitude < R;
        internal override (Vector3, Vector3) Exit(Vector3 p)
        {
            var d = p - WorldCenter;
            var n = d.sqrMagnitude < 1e-10f ? Vector3.up : d.normalized;
            return (WorldCenter + n * R, n);
        }
        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n) => RaySphere(o, d, WorldCenter, R, out t, out n);
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        /// <summary>0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        float R
        {
            get
            {
                var s = transform.lossyScale;
                return radius * (direction == 0 ? Math.Max(Math.Abs(s.y), Math.Abs(s.z)) : direction == 1 ? Math.Max(Math.Abs(s.x), Math.Abs(s.z)) : Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
            }
        }
        internal override (Vector3 a, Vector3 b, float r) Swept
        {
            get
            {
                var axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
                var s = transform.lossyScale;
                float half = Math.Max(0, height * 0.5f * Math.Abs(s[direction]) - R);
                var w = transform.rotation * axis * half;
                return (WorldCenter - w, WorldCenter + w, R);
            }
        }
        internal override float BoundRadius { get { var s = Swept; return (s.b - s.a).magnitude / 2 + s.r; } }
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var s = Swept;
            var c = ClosestOnSegment(s.a, s.b, p);
            var d = p - c;
            return d.magnitude <= s.r ? p : c + d.normalized * s.r;
        }
        internal override bool Contains(Vector3 p) { var s = Swept; return (p - ClosestOnSegment(s.a, s.b, p)).magnitude < s.r; }
        internal override (Vector3, Vector3) Exit(Vector3 p)
        {
            var s = Swept;
            var c = ClosestOnSegment(s.a, s.b, p);
            var d = p - c;
            var n = d.sqrMagnitude < 1e-10f ? transform.rotation * Vector3.forward : d.normalized;
            return (c + n * s.r, n);
        }
        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            var s = Swept;
            t = float.MaxValue; n = Vector3.zero;
            bool hit = false;
            // The ray meets the capsule as nine spheres spaced along its segment, so between them
            // a hit can land deeper or the surface can be missed, unlike Unity's exact capsule
            // test.
            const int parts = 8;
            for (int i = 0; i <= parts; i++)
            {
                var c = Vector3.Lerp(s.a, s.b, i / (float)parts);
                if (RaySphere(o, d, c, s.r, out var ti, out var ni) && ti < t) { t = ti; n = ni; hit = true; }
            }
            return hit;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 WorldCenter => transform.TransformPoint(center);
        Vector3 Half { get { var s = transform.lossyScale; return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f; } }
        internal override float BoundRadius => Half.magnitude;
        internal override (Vector3 a, Vector3 b, float r) Swept { get { var h = Half; return (WorldCenter, WorldCenter, Math.Min(h.x, Math.Min(h.y, h.z))); } }
        Vector3 Local(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
        Vector3 World(Vector3 l) => WorldCenter + transform.rotation * l;
        public override Vector3 ClosestPoint(Vector3 p)
        {
            var l = Local(p); var h = Half;
            return World(new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)));
        }
        internal override bool Contains(Vector3 p)
        {
            var l = Local(p); var h = Half;
            return Math.Abs(l.x) < h.x && Math.Abs(l.y) < h.y && Math.Abs(l.z) < h.z;
        }
        internal override (Vector3, Vector3) Exit(Vector3 p)
        {
            var l = Local(p); var h = Half;
            int axis = 0; float best = float.MaxValue;
            for (int i = 0; i < 3; i++) { float gap = h[i] - Math.Abs(l[i]); if (gap < best) { best = gap; axis = i; } }
            var ln = Vector3.zero; ln[axis] = l[axis] >= 0 ? 1 : -1;
            var lp = l; lp[axis] = h[axis] * ln[axis];
            return (World(lp), transform.rotation * ln);
        }
        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            var lo = Local(o); var ld = Quaternion.Inverse(transform.rotation) * d; var h = Half;
            float tmin = 0, tmax = float.MaxValue; int axis = -1; float sign = 0;
            t = 0; n = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                float s = -1;
                if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (axis < 0) return false;
            t = tmin;
            var ln = Vector3.zero; ln[axis] = sign;
            n = transform.rotation * ln;
            return true;
        }
    }

    /// <summary>
    /// Any mesh is handled as a box of the given size, so neither the mesh nor convex plays a part,
    /// unlike Unity's MeshCollider.
    /// </summary>
    public class MeshCollider : BoxCollider { public bool convex { get; set; } }

    public class Rigidbody : Component
    {
        Vector3 force;
        public Vector3 velocity { get; set; }
        /// <summary>
        /// Integrate never turns the body by angularVelocity and never applies angularDrag, unlike
        /// Unity.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        internal bool Live => !destroyed && gameObject.activeInHierarchy;

        public void AddForce(Vector3 f) => AddForce(f, ForceMode.Force);
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f / mass; break;
                case ForceMode.Acceleration: force += f; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddRelativeForce(Vector3 f) => AddForce(transform.rotation * f);
        /// <summary>
        /// Moves the transform at once, where Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;

        internal void Integrate(float dt)
        {
            if (isKinematic) { force = Vector3.zero; return; }
            var v = velocity + force * dt;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0) v *= Math.Max(0, 1 - drag * dt);
            velocity = v;
            force = Vector3.zero;
            if ((constraints & RigidbodyConstraints.FreezePosition) == 0) transform.position += v * dt;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~0;
        public const int AllLayers = ~0;
        /// <summary>How far apart two solid colliders may be and still touch (resting contact).</summary>
        const float Tolerance = 0.02f;
        /// <summary>The surfaces' friction (the engine's default material's).</summary>
        const float Friction = 0.6f;
        static readonly Dictionary<(Collider, Collider, bool), bool> touching = new Dictionary<(Collider, Collider, bool), bool>();

        internal static void Reset() => touching.Clear();

        static IEnumerable<Collider> All() =>
            Engine.objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _, float.PositiveInfinity);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);
        /// <summary>
        /// The layer mask is dropped here and in every other Raycast overload, so colliders on all
        /// layers are hit, unlike Unity.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(origin, direction, out _, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) => Raycast(origin, direction, out hit, float.PositiveInfinity);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            var d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = maxDistance;
            bool found = false;
            foreach (var c in All())
            {
                if (q == QueryTriggerInteraction.Ignore && c.isTrigger) continue;
                if (c.Contains(origin)) continue;
                if (c.Ray(origin, d, out var t, out var n) && t <= best)
                {
                    best = t; found = true;
                    hit = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                }
            }
            return found;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray.origin, ray.direction, out _, maxDistance);

        public static Collider[] OverlapSphere(Vector3 p, float r) =>
            All().Where(c => (c.ClosestPoint(p) - p).magnitude <= r).ToArray();

        /// <summary>The gap between two colliders (negative or zero when they overlap), with the touching points.</summary>
        static float Gap(Collider a, Collider b, out Vector3 pa, out Vector3 pb)
        {
            pa = a.WorldCenter; pb = b.ClosestPoint(pa);
            for (int i = 0; i < 12; i++)
            {
                var na = a.ClosestPoint(pb);
                var nb = b.ClosestPoint(na);
                bool still = (na - pa).sqrMagnitude < 1e-12f && (nb - pb).sqrMagnitude < 1e-12f;
                pa = na; pb = nb;
                if (still) break;
            }
            return (pa - pb).magnitude;
        }

        /// <summary>How deep the swept sphere of body sinks into other: the push-out normal (toward body) and depth.</summary>
        static bool Penetration(Collider body, Collider other, float tolerance, out Vector3 normal, out float depth, out Vector3 point)
        {
            var (a, b, r) = body.Swept;
            var s = (a + b) * 0.5f;
            for (int i = 0; i < 6; i++) s = Collider.ClosestOnSegment(a, b, other.ClosestPoint(s));
            var q = other.ClosestPoint(s);
            normal = Vector3.up; depth = 0; point = q;
            if (other.Contains(s) || (q - s).sqrMagnitude < 1e-12f)
            {
                var (p, n) = other.Exit(s);
                normal = n; point = p; depth = (p - s).magnitude + r;
                return true;
            }
            float d = (s - q).magnitude;
            if (d > r + tolerance) return false;
            normal = (s - q) / d; depth = r - d;
            return true;
        }

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = All().ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).Where(r => r != null && r.Live).Distinct().ToList();
            foreach (var rb in bodies) rb.Integrate(dt);

            foreach (var rb in bodies)
            {
                if (rb.isKinematic) continue;
                foreach (var bc in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
                    foreach (var oc in colliders)
                    {
                        if (oc.isTrigger || oc.attachedRigidbody == rb || !oc.Live || !bc.Live) continue;
                        if ((oc.WorldCenter - bc.WorldCenter).magnitude > oc.BoundRadius + bc.BoundRadius + Tolerance) continue;
                        if (!Penetration(bc, oc, 0, out var n, out var depth, out _) || depth <= 0) continue;
                        var orb = oc.attachedRigidbody;
                        bool share = orb != null && !orb.isKinematic && orb.Live;
                        rb.transform.position += n * (share ? depth / 2 : depth);
                        if (share) orb.transform.position -= n * (depth / 2);
                        float into = Vector3.Dot(rb.velocity, n);
                        if (into < 0)
                        {
                            rb.velocity -= n * into;
                            // friction: the sliding speed loses up to Friction times the speed stopped against the surface
                            var slide = rb.velocity - n * Vector3.Dot(rb.velocity, n);
                            float cut = -into * Friction;
                            rb.velocity -= slide.magnitude <= cut ? slide : slide.normalized * cut;
                        }
                    }
            }

            var now = new HashSet<(Collider, Collider, bool)>();
            var contacts = new Dictionary<(Collider, Collider, bool), (Vector3 point, Vector3 normal)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    var ra = a.attachedRigidbody; var rbb = b.attachedRigidbody;
                    // Pairs with no non-kinematic body, such as two kinematic bodies or a
                    // kinematic body against a static collider, still get collision messages here;
                    // Unity sends them only when at least one body is non-kinematic.
                    if (ra == null && rbb == null || ra == rbb) continue;
                    if ((a.WorldCenter - b.WorldCenter).magnitude > a.BoundRadius + b.BoundRadius + Tolerance) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger)
                    {
                        if (Gap(a, b, out _, out _) > 1e-4f && !a.Contains(b.WorldCenter) && !b.Contains(a.WorldCenter)) continue;
                        now.Add((a, b, true));
                        continue;
                    }
                    // the side with a dynamic body is the one whose swept sphere is measured
                    var body = ra != null && !ra.isKinematic ? a : b;
                    var other = body == a ? b : a;
                    if (!Penetration(body, other, Tolerance, out var n, out _, out var p)) continue;
                    var key = (a, b, false);
                    now.Add(key);
                    contacts[key] = (p, body == a ? n : -n);
                }

            foreach (var key in now)
            {
                bool had = touching.ContainsKey(key);
                if (key.Item3) Trigger(key.Item1, key.Item2, had ? "OnTriggerStay" : "OnTriggerEnter");
                else Contact(key.Item1, key.Item2, contacts[key], had ? "OnCollisionStay" : "OnCollisionEnter");
            }
            foreach (var key in touching.Keys.ToList())
            {
                if (now.Contains(key)) continue;
                touching.Remove(key);
                if (!key.Item1.Live || !key.Item2.Live)
                {
                    if (key.Item1.destroyed || key.Item2.destroyed || !key.Item1.gameObject || !key.Item2.gameObject) continue;
                }
                if (key.Item3) Trigger(key.Item1, key.Item2, "OnTriggerExit");
                else Contact(key.Item1, key.Item2, (key.Item1.WorldCenter, Vector3.up), "OnCollisionExit");
            }
            foreach (var key in now) touching[key] = true;
        }

        static IEnumerable<GameObject> Receivers(Collider c)
        {
            yield return c.gameObject;
            var rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) yield return rb.gameObject;
        }

        static void Send(GameObject g, string message, object arg)
        {
            if (!g || !g.activeInHierarchy) return;
            // Disabled scripts get no trigger or collision messages here, while Unity also sends
            // these messages to disabled MonoBehaviours.
            foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
                if (m.enabled && !m.destroyed) Messages.Call(m, message, arg);
        }

        static void Trigger(Collider a, Collider b, string message)
        {
            foreach (var g in Receivers(a)) Send(g, message, b);
            foreach (var g in Receivers(b)) Send(g, message, a);
        }

        static void Contact(Collider a, Collider b, (Vector3 point, Vector3 normal) c, string message)
        {
            Vector3 va = a.attachedRigidbody?.velocity ?? Vector3.zero, vb = b.attachedRigidbody?.velocity ?? Vector3.zero;
            var toA = new Collision { collider = b, relativeVelocity = vb - va, contacts = new[] { new ContactPoint { point = c.point, normal = c.normal, thisCollider = a, otherCollider = b } } };
            var toB = new Collision { collider = a, relativeVelocity = va - vb, contacts = new[] { new ContactPoint { point = c.point, normal = -c.normal, thisCollider = b, otherCollider = a } } };
            foreach (var g in Receivers(a)) Send(g, message, toA);
            foreach (var g in Receivers(b)) Send(g, message, toB);
        }
    }
}
