// Stand-in for UnityEngine's physics module, plain: colliders are world-aligned boxes; each fixed step
// moves non-kinematic rigidbodies by their velocity and gravity and sends trigger and collision
// enter/stay/exit messages for overlapping boxes. There is no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        static Collider()
        {
            Physics.Hook();
        }

        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>The world-aligned box holding the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 center, size;
                LocalBox(out center, out size);
                var t = transform;
                Vector3 half = size * 0.5f;
                Vector3 ax = t.TransformVector(new Vector3(half.x, 0f, 0f));
                Vector3 ay = t.TransformVector(new Vector3(0f, half.y, 0f));
                Vector3 az = t.TransformVector(new Vector3(0f, 0f, half.z));
                Vector3 ext = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.TransformPoint(center), ext * 2f);
            }
        }

        protected virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        /// <summary>
        /// Contacts and raycasts use this cube for the sphere, and the matching boxes for capsules
        /// and meshes. A box corner can touch or be hit where Unity's true shape would not.
        /// </summary>
        protected override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>0 = x, 1 = y, 2 = z.</summary>
        public int direction = 1;

        protected override void LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = Vector3.one * (radius * 2f);
            s[direction] = Mathf.Max(height, radius * 2f);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        protected override void LocalBox(out Vector3 c, out Vector3 s)
        {
            if (sharedMesh == null)
            {
                base.LocalBox(out c, out s);
                return;
            }
            c = sharedMesh.bounds.center;
            s = sharedMesh.bounds.size;
        }
    }

    public class Rigidbody : Component
    {
        static Rigidbody()
        {
            Physics.Hook();
        }

        public Vector3 velocity;
        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>Applied to the velocity at once: a Force or Acceleration counts for one fixed step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += Change(force, mode);
        }

        /// <summary>As AddForce, with the inertia taken as the mass.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity += Change(transform.TransformDirection(torque), mode);
        }

        public void MoveRotation(Quaternion r) { transform.rotation = r; }

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / mass;
                default: return f;
            }
        }

        internal void Integrate(float dt)
        {
            if (useGravity)
            {
                velocity += Physics.gravity * dt;
            }
            transform.position += velocity * dt;
            // No drag or angular drag is applied, so a spin set here never slows down; a Unity
            // Rigidbody slows it by angularDrag, which is 0.05 by default.
            if (angularVelocity != Vector3.zero)
            {
                transform.rotation = Quaternion.Euler(angularVelocity * (Mathf.Rad2Deg * dt)) * transform.rotation;
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        static readonly bool[,] s_Ignore = new bool[32, 32];
        static Dictionary<(Collider, Collider), bool> s_Contacts = new Dictionary<(Collider, Collider), bool>();

        static Physics()
        {
            Player.OnReset += () =>
            {
                System.Array.Clear(s_Ignore, 0, s_Ignore.Length);
                s_Contacts.Clear();
                gravity = new Vector3(0f, -9.81f, 0f);
                queriesHitTriggers = true;
            };
            Player.OnFixedStep += Step;
        }

        /// <summary>Runs the static constructor, which joins the frame loop.</summary>
        internal static void Hook() { }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            s_Ignore[layer1, layer2] = ignore;
            s_Ignore[layer2, layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return s_Ignore[layer1, layer2];
        }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        /// <summary>One fixed step: integrate the bodies, then send the contact messages.</summary>
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }

            var colliders = LiveColliders();
            int n = colliders.Count;
            var boxes = new Bounds[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = colliders[i].bounds;
                bodies[i] = colliders[i].attachedRigidbody;
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < n; i++)
            {
                var a = colliders[i];
                for (int j = i + 1; j < n; j++)
                {
                    var b = colliders[j];
                    // A kinematic body still forms a collision pair here with a static collider or
                    // with another kinematic body. Unity sends such pairs only trigger messages,
                    // never collision ones.
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j]
                        || s_Ignore[a.gameObject.layer, b.gameObject.layer] || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    now[(a, b)] = a.isTrigger || b.isTrigger;
                }
            }

            var old = s_Contacts;
            s_Contacts = now;
            foreach (var pair in now)
            {
                Send(pair.Key.Item1, pair.Key.Item2, pair.Value, old.ContainsKey(pair.Key) ? "Stay" : "Enter");
            }
            foreach (var pair in old)
            {
                // Unity sends no exit for a collider that was disabled, deactivated or destroyed.
                if (!now.ContainsKey(pair.Key) && Live(pair.Key.Item1) && Live(pair.Key.Item2))
                {
                    Send(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
                }
            }
        }

        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static void Send(Collider a, Collider b, bool trigger, string phase)
        {
            SendTo(a, b, trigger, phase);
            SendTo(b, a, trigger, phase);
        }

        /// <summary>To the collider's GameObject and, if elsewhere, its rigidbody's.</summary>
        static void SendTo(Collider self, Collider other, bool trigger, string phase)
        {
            if (!Live(self) || other == null)
            {
                return;
            }
            object arg = other;
            if (!trigger)
            {
                var rs = self.attachedRigidbody;
                var ro = other.attachedRigidbody;
                arg = new Collision
                {
                    collider = other,
                    relativeVelocity = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero)
                };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Engine.Dispatch(self.gameObject, message, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
            {
                Engine.Dispatch(body.gameObject, message, arg);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Hits against the colliders' boxes, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers))
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (RayBox(origin, dir, c.bounds, out distance, out normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c });
                }
            }
            // Unity returns RaycastAll hits in no set order; the nearest-first sort belongs to
            // this stub only.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        /// <summary>Slab test; a ray starting inside the box hits at distance 0.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float distance, out Vector3 normal)
        {
            float tMin = 0f, tMax = float.MaxValue;
            normal = -d;
            Vector3 min = b.min, max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Mathf.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis];
                float t2 = (max[axis] - o[axis]) / d[axis];
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Vector3.zero;
                    normal[axis] = sign;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    distance = 0f;
                    return false;
                }
            }
            // Unity does not report a collider whose box holds the ray origin, whereas here that
            // collider counts as a hit at distance 0.
            distance = tMin;
            return true;
        }
    }
}
