// Stand-in for Unity, written for these scripts: plain physics with sphere colliders, gravity
// down to the ground plane y = 0, trigger and collision messages, and a sphere sweep.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // A force acts over one physics step; an impulse changes the velocity at once.
            float scale = mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime;
            // Velocity changes at once in this stub, while Unity gathers forces and applies them
            // at the next physics step.
            linearVelocity += force * (scale / mass);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position => transform.position;

        public void MovePosition(Vector2 position) =>
            transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Every collider is a sphere of this radius in this stub; in Unity only SphereCollider and
        /// CapsuleCollider have a radius, and a capsule's height is not used here.
        /// </summary>
        public float radius { get; set; } = 0.5f;
    }

    public class SphereCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        private static readonly List<string> names = new List<string> { "Default" };

        /// <summary>Each layer name gets its own number, the first time it is asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added and given the next number in this stub, while Unity's
            // NameToLayer returns -1 for a layer that is not defined.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | (1 << NameToLayer(n)));
    }

    public static class Physics
    {
        public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // How fast a body on the ground loses horizontal speed, per second, and the speed under
        // which it stops.
        private const float GroundDamping = 1f;
        private const float StopSpeed = 0.05f;

        private static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching.Clear();

        private static List<Collider> ActiveColliders() => Scene.objects
            .Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider>())
            .Where(c => c.enabled)
            .ToList();

        private static float Radius(GameObject o) => o.GetComponent<Collider>() is Collider c ? c.radius : 0f;

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Scene.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic) continue;
                Vector3 v = rb.linearVelocity + gravity * dt;
                Vector3 p = rb.position + v * dt;
                float ground = Radius(rb.gameObject);
                if (p.y <= ground)
                {
                    p.y = ground;
                    if (v.y < 0f) v.y = 0f;
                    var flat = new Vector3(v.x, 0f, v.z) * System.MathF.Exp(-GroundDamping * dt);
                    if (flat.magnitude < StopSpeed) flat = Vector3.zero;
                    v = new Vector3(flat.x, v.y, flat.z);
                }
                rb.linearVelocity = v;
                rb.position = p;
            }

            List<Collider> colliders = ActiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (Vector3.Distance(a.transform.position, b.transform.position) > a.radius + b.radius) continue;
                    var pair = (a, b);
                    now.Add(pair);
                    bool entered = !touching.Contains(pair);
                    // Any two overlapping colliders get trigger messages here, with or without a
                    // Rigidbody; Unity needs a Rigidbody on at least one of them.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Notify(a, b, entered ? "OnTriggerEnter" : "OnTriggerStay", b, a);
                    }
                    else if (entered)
                    {
                        // Only OnCollisionEnter is sent in this stub; Unity also sends
                        // OnCollisionStay and OnCollisionExit.
                        Notify(a, b, "OnCollisionEnter", new Collision { gameObject = b.gameObject }, new Collision { gameObject = a.gameObject });
                    }
                }
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if ((a.isTrigger || b.isTrigger) && a != null && b != null) Notify(a, b, "OnTriggerExit", b, a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(Collider a, Collider b, string message, object toA, object toB)
        {
            foreach (Behaviour behaviour in a.gameObject.components.OfType<Behaviour>().ToList())
                if (behaviour.isActiveAndEnabled) Messages.Send(behaviour, message, toA);
            foreach (Behaviour behaviour in b.gameObject.components.OfType<Behaviour>().ToList())
                if (behaviour.isActiveAndEnabled) Messages.Send(behaviour, message, toB);
        }

        /// <summary>Sweeps a sphere of the radius from point1 along direction and reports the nearest
        /// collider of the mask within maxDistance, leaving out colliders it starts inside.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // Only a sphere at point1 is swept and point2 is ignored, unlike Unity, which sweeps
            // the whole capsule between the two points.
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d == Vector3.zero) return false;
            float best = float.MaxValue;
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 m = point1 - c.transform.position;
                float reach = radius + c.radius;
                float cc = m.sqrMagnitude - reach * reach;
                if (cc <= 0f) continue;
                float b = Vector3.Dot(m, d);
                float disc = b * b - cc;
                if (b > 0f || disc < 0f) continue;
                float t = -b - (float)System.Math.Sqrt(disc);
                if (t > maxDistance || t >= best) continue;
                best = t;
                Vector3 centre = point1 + d * t;
                hitInfo = new RaycastHit { collider = c, distance = t, point = centre + (c.transform.position - centre).normalized * radius };
            }
            return hitInfo.collider != null;
        }
    }
}
