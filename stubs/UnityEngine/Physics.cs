// Stand-in for the Unity engine's physics: 2D bodies move by velocity and gravity each fixed step, colliders are
// boxes and circles tested for overlap (trigger and collision messages), 3D colliders are boxes for raycasts, and
// mouse messages (OnMouseDown/Up/Drag) go to the collider under the pointer. 3D triggers: each fixed step, a pair of
// enabled 3D colliders whose boxes overlap, one of them a trigger and one of them on a Rigidbody, gets OnTriggerEnter
// once and OnTriggerExit when they part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public partial class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public Vector2 linearVelocity { get => velocity; set => velocity = value; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        /// <summary>
        /// drag is stored but never read by Physics2D.Step, so bodies keep their speed. Unity slows
        /// them by linear drag.
        /// </summary>
        public float drag { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = value; }
        public float rotation { get => transform.eulerAngles.z; set => transform.eulerAngles = new Vector3(0, 0, value); }
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        public void AddRelativeForce(Vector2 force) => AddForce((Vector2)(transform.rotation * (Vector3)force));
        public void AddRelativeForce(Vector2 force, ForceMode2D mode) => AddForce((Vector2)(transform.rotation * (Vector3)force), mode);
        /// <summary>
        /// The torque divided by mass is added straight to angularVelocity, with no step time.
        /// Unity divides by the body's rotational inertia and scales a force by the step time.
        /// </summary>
        public void AddTorque(float torque) => angularVelocity += torque / mass;
        /// <summary>
        /// The transform moves at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector2 p) => transform.position = new Vector3(p.x, p.y, transform.position.z);
        public void MoveRotation(float angle) => rotation = angle;
        public void Sleep() => velocity = Vector2.zero;
        public void WakeUp() { }
    }

    public partial class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal Vector2 Center => (Vector2)transform.TransformPoint(offset);
        /// <summary>
        /// Colliders here are axis-aligned boxes or circles that ignore rotation. A
        /// PolygonCollider2D or EdgeCollider2D is a unit box scaled by the transform, and a
        /// CapsuleCollider2D is a box, unlike Unity, which uses their real shapes.
        /// </summary>
        internal virtual Vector2 HalfSize => Vector2.Scale(new Vector2(0.5f, 0.5f), Abs(transform.lossyScale));
        internal static Vector2 Abs(Vector3 v) => new Vector2(Math.Abs(v.x), Math.Abs(v.y));
        public Bounds bounds => new Bounds(new Vector3(Center.x, Center.y, transform.position.z), (Vector3)(HalfSize * 2));
        public virtual bool OverlapPoint(Vector2 p) { var c = Center; var h = HalfSize; return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y; }
        internal virtual float Radius => -1f;
    }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 HalfSize => Vector2.Scale(size * 0.5f, Abs(transform.lossyScale));
    }

    public partial class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
        internal override Vector2 HalfSize => new Vector2(Radius, Radius);
        public override bool OverlapPoint(Vector2 p) => (p - Center).magnitude <= Radius;
    }

    public partial class PolygonCollider2D : Collider2D { }
    public partial class CapsuleCollider2D : BoxCollider2D { }
    public partial class EdgeCollider2D : Collider2D { }

    public partial class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Vector2 relativeVelocity { get; internal set; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static partial class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        public static Collider2D OverlapPoint(Vector2 point) => Colliders().FirstOrDefault(c => c.OverlapPoint(point));
        public static Collider2D[] OverlapPointAll(Vector2 point) => Colliders().Where(c => c.OverlapPoint(point)).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius) => OverlapCircleAll(point, radius).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => { var h = c.HalfSize; var d = point - c.Center;
                var q = new Vector2(Math.Max(Math.Abs(d.x) - h.x, 0), Math.Max(Math.Abs(d.y) - h.y, 0));
                return c.Radius >= 0 ? d.magnitude <= radius + c.Radius : q.magnitude <= radius; }).ToArray();
        public static RaycastHit2D GetRayIntersection(Ray ray) => GetRayIntersection(ray, Mathf.Infinity);
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask = -5)
        {
            // The 2D world is the plane z = collider z: the ray meets it at one point.
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0).OrderBy(c => c.transform.position.z))
            {
                var z = c.transform.position.z;
                var t = Math.Abs(ray.direction.z) < 1e-6f ? 0 : (z - ray.origin.z) / ray.direction.z;
                if (t < 0 || t > distance) continue;
                var p = ray.GetPoint(t);
                if (c.OverlapPoint(p)) return new RaycastHit2D { collider = c, point = p, distance = t };
            }
            return default;
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -5)
        {
            // The ray is sampled every 0.05 units with at most 2000 samples, so it reaches at most
            // 100 units even for an infinite distance. It can step over thin colliders, and it
            // reports the sample point, not the exact surface point Unity gives.
            var steps = (int)Math.Min(Math.Max(distance, 1) * 20, 2000);
            for (int i = 0; i <= steps; i++)
            {
                var p = origin + direction.normalized * (i / 20f);
                var c = Colliders().FirstOrDefault(x => (layerMask & (1 << x.gameObject.layer)) != 0 && x.OverlapPoint(p));
                if (c != null) return new RaycastHit2D { collider = c, point = p, distance = i / 20f };
            }
            return default;
        }

        static bool Overlaps(Collider2D a, Collider2D b, out Vector2 push)
        {
            push = Vector2.zero;
            var d = b.Center - a.Center;
            if (a.Radius >= 0 && b.Radius >= 0)
            {
                var pen = a.Radius + b.Radius - d.magnitude;
                if (pen <= 0) return false;
                push = (d.magnitude > 1e-6f ? d.normalized : Vector2.up) * -pen;
                return true;
            }
            var ha = a.HalfSize; var hb = b.HalfSize;
            var px = ha.x + hb.x - Math.Abs(d.x); var py = ha.y + hb.y - Math.Abs(d.y);
            if (px <= 0 || py <= 0) return false;
            push = px < py ? new Vector2(-Math.Sign(d.x) * px, 0) : new Vector2(0, -Math.Sign(d.y) * py);
            return true;
        }

        /// <summary>One fixed step: move the bodies, then send the trigger and collision messages.</summary>
        internal static void Step()
        {
            var dt = Time.fixedDeltaTime * Time.timeScale;
            var bodies = Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.simulated && b.bodyType != RigidbodyType2D.Static).ToList();
            foreach (var b in bodies)
            {
                var v = b.velocity;
                if (b.bodyType == RigidbodyType2D.Dynamic) v += gravity * b.gravityScale * dt;
                if ((b.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
                if ((b.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
                b.velocity = v;
                b.transform.position += (Vector3)(v * dt);
                if ((b.constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && b.angularVelocity != 0)
                    b.transform.Rotate(0, 0, b.angularVelocity * dt);
            }
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    var ra = a.attachedRigidbody; var rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra == rb) continue;
                    if (!Overlaps(a, b, out var push)) continue;
                    now.Add((a, b));
                    var trigger = a.isTrigger || b.isTrigger;
                    // Only position and the approaching velocity are corrected. Mass, friction and
                    // bounciness play no part, unlike Unity's contact solver.
                    if (!trigger) Separate(a, ra, b, rb, push);
                    var entered = !_contacts.Contains((a, b));
                    if (trigger)
                    {
                        Send(a, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", b);
                        Send(b, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", a);
                    }
                    else
                    {
                        var rel = (ra?.velocity ?? Vector2.zero) - (rb?.velocity ?? Vector2.zero);
                        Send(a, entered ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { collider = b, otherCollider = a, relativeVelocity = rel });
                        Send(b, entered ? "OnCollisionEnter2D" : "OnCollisionStay2D", new Collision2D { collider = a, otherCollider = b, relativeVelocity = rel });
                    }
                }
            foreach (var (a, b) in _contacts.Where(p => !now.Contains(p)).ToList())
            {
                if (a == null || b == null) continue;
                var trigger = a.isTrigger || b.isTrigger;
                Send(a, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? (object)b : new Collision2D { collider = b, otherCollider = a });
                Send(b, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger ? (object)a : new Collision2D { collider = a, otherCollider = b });
            }
            _contacts.Clear();
            _contacts.UnionWith(now);
        }

        static bool Moves(Rigidbody2D r) => r != null && r.bodyType == RigidbodyType2D.Dynamic && r.simulated;

        static void Separate(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb, Vector2 push)
        {
            // Push the moving body (or both, half each) out along the shallowest axis and stop it on that axis.
            var both = Moves(ra) && Moves(rb);
            var axis = push.normalized;
            if (Moves(ra)) { ra.transform.position += (Vector3)(push * (both ? 0.5f : 1f)); ra.velocity -= axis * Math.Min(0, Vector2.Dot(ra.velocity, axis)); }
            if (Moves(rb)) { rb.transform.position -= (Vector3)(push * (both ? 0.5f : 1f)); rb.velocity -= axis * Math.Max(0, Vector2.Dot(rb.velocity, axis)); }
        }

        static void Send(Collider2D to, string message, object arg)
        {
            if (to == null || to.gameObject == null) return;
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>())
                EngineHost.Invoke(mb, message, arg);
            var body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
                foreach (var mb in body.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Invoke(mb, message, arg);
        }

        internal static void ResetContacts() => _contacts.Clear();
    }

    public partial class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector3 center { get; set; }
        public virtual Vector3 size { get; set; } = Vector3.one;
        public Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z))));
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(bounds.min, Vector3.Min(bounds.max, p));
    }

    public partial class BoxCollider : Collider { }
    public partial class SphereCollider : Collider { public float radius { get => size.x / 2; set => size = Vector3.one * value * 2; } }
    public partial class MeshCollider : Collider { public Mesh sharedMesh { get; set; } public bool convex { get; set; } }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        /// <summary>
        /// The force is added straight to velocity whatever the mode, with no division by mass and
        /// no step time, unlike Unity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += force;
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 normal { get; internal set; }
        /// <summary>For a MeshCollider: the hit point's place inside the collider's box, 0..1 on x and y.</summary>
        public Vector2 textureCoord { get; internal set; }
    }

    public static partial class Physics
    {
        static IEnumerable<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = -5)
        {
            hitInfo = default;
            var best = float.MaxValue;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (!Intersect(ray, c.bounds, out var t) || t > maxDistance || t >= best) continue;
                best = t;
                var p = ray.GetPoint(t);
                var b = c.bounds;
                // normal is never set and stays zero, unlike Unity, which gives the surface normal
                // at the hit.
                hitInfo = new RaycastHit
                {
                    collider = c, point = p, distance = t,
                    textureCoord = c is MeshCollider ? new Vector2(Mathf.InverseLerp(b.min.x, b.max.x, p.x), Mathf.InverseLerp(b.min.y, b.max.y, p.y)) : Vector2.zero,
                };
            }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity) => Raycast(new Ray(origin, direction), out _, maxDistance);

        static bool Intersect(Ray ray, Bounds b, out float t)
        {
            // Slab test; a flat box (size 0 on an axis) is still hit on its plane.
            float tmin = 0, tmax = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], mn = b.min[i], mx = b.max[i];
                if (Math.Abs(d) < 1e-8f) { if (o < mn - 1e-5f || o > mx + 1e-5f) { t = 0; return false; } continue; }
                float t1 = (mn - o) / d, t2 = (mx - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = tmin;
            return tmax >= tmin;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        static HashSet<(Collider, Collider)> _triggers = new HashSet<(Collider, Collider)>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void HookTriggers()
        {
            EngineHost.FixedStepHooks += StepTriggers;
            EngineHost.ResetHooks += () => _triggers.Clear();
        }
#pragma warning restore CA2255

        /// <summary>
        /// This step sends no OnTriggerStay, which Unity sends each physics step while a trigger
        /// pair overlaps.
        /// </summary>
        static void StepTriggers()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || a.attachedRigidbody == null && b.attachedRigidbody == null || !a.bounds.Intersects(b.bounds)) continue;
                    now.Add((a, b));
                    if (!_triggers.Contains((a, b))) { SendTrigger(a, "OnTriggerEnter", b); SendTrigger(b, "OnTriggerEnter", a); }
                }
            foreach (var (a, b) in _triggers.Where(p => !now.Contains(p)))
            {
                SendTrigger(a, "OnTriggerExit", b);
                SendTrigger(b, "OnTriggerExit", a);
            }
            _triggers = now;
        }

        static void SendTrigger(Collider to, string message, Collider other)
        {
            if (to == null || to.gameObject == null) return;
            // Only the collider's own object gets the message. Unity also sends it to the attached
            // Rigidbody's object.
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>()) EngineHost.Invoke(mb, message, other);
        }
    }

    /// <summary>Sends OnMouseDown, OnMouseDrag, OnMouseUp and OnMouseUpAsButton to the collider under the pointer.</summary>
    internal static class MouseMessages
    {
        static GameObject _pressed;

        internal static void Step()
        {
            var cam = Camera.main;
            if (Input.GetMouseButtonDown(0) && cam != null)
            {
                var ray = cam.ScreenPointToRay(Input.mousePosition);
                var hit2D = Physics2D.GetRayIntersection(ray);
                _pressed = hit2D.collider != null ? hit2D.collider.gameObject : Physics.Raycast(ray, out var hit) ? hit.collider.gameObject : null;
                Send(_pressed, "OnMouseDown");
            }
            else if (Input.GetMouseButton(0)) Send(_pressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && _pressed != null)
            {
                var target = _pressed;
                _pressed = null;
                Send(target, "OnMouseUp");
                // OnMouseUpAsButton follows every release here. Unity sends it only when the
                // pointer is still over the collider that was pressed.
                Send(target, "OnMouseUpAsButton");
            }
        }

        static void Send(GameObject go, string message)
        {
            if (go == null) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled)) EngineHost.Invoke(mb, message, null);
        }

        internal static void Reset() => _pressed = null;
    }
}
