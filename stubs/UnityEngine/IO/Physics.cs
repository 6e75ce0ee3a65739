// Stand-in for UnityEngine.Collider, SphereCollider, BoxCollider, Rigidbody, Collision and Physics: colliders hold their
// shapes; overlap queries and trigger-stay messages use the colliders' world bounds; no bodies move.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger { get; set; }

        public bool enabled { get; set; } = true;

        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>True when the sphere touches the collider's shape.</summary>
        internal virtual bool Overlaps(Vector3 point, float radius)
        {
            Bounds b = bounds;
            return (b.ClosestPoint(point) - point).magnitude <= radius;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }
        }

        internal override bool Overlaps(Vector3 point, float radius)
        {
            return (transform.TransformPoint(center) - point).magnitude <= radius + WorldRadius;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public Vector3 velocity { get; set; }

        /// <summary>A force for one physics step away from the explosion, fading to nothing at its radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = transform.position - explosionPosition;
            float distance = away.magnitude;
            if (isKinematic || (explosionRadius > 0f && distance > explosionRadius))
            {
                return;
            }
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 0f ? away / distance : Vector3.up;
            velocity += direction * (explosionForce * falloff / mass * Time.fixedDeltaTime);
        }
    }

    public class Collision
    {
    }

    public static partial class Physics
    {
        /// <summary>The enabled colliders on active scene objects.</summary>
        internal static List<Collider> Colliders()
        {
            List<Collider> found = new List<Collider>();
            foreach (GameObject go in Lifecycle.gameObjects)
            {
                if (go.destroyed || go.InAsset || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled)
                    {
                        found.Add(c);
                    }
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().FindAll(c => c.Overlaps(position, radius)).ToArray();
        }

        /// <summary>After FixedUpdate: OnTriggerStay to both objects of each trigger whose bounds overlap another collider's.</summary>
        internal static void SendTriggerStays()
        {
            List<Collider> colliders = Colliders();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    if (other.gameObject != trigger.gameObject && other.bounds.Intersects(trigger.bounds))
                    {
                        SendTo(trigger.gameObject, other);
                        SendTo(other.gameObject, trigger);
                    }
                }
            }
        }

        static void SendTo(GameObject go, Collider other)
        {
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                if (script.started && Lifecycle.Live(script))
                {
                    Messages.Send(script, "OnTriggerStay", other);
                }
            }
        }
    }
}
