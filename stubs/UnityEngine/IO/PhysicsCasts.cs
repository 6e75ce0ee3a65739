// Stand-in for UnityEngine.Physics.Raycast and SphereCast: casts against the sphere and box colliders (boxes turn and
// scale with their transforms), by marching along the ray by the distance to the nearest surface.
namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The first collider that a sphere of the radius moving along the ray touches; colliders it starts inside are not seen.</summary>
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || Distance(c, ray.origin) <= radius)
                {
                    continue;
                }
                float t = 0f;
                for (int i = 0; i < 200 && t <= maxDistance && t < hitInfo.distance; i++)
                {
                    Vector3 p = ray.GetPoint(t);
                    float d = Distance(c, p) - radius;
                    if (d < 1e-4f)
                    {
                        Vector3 normal = Normal(c, p);
                        hitInfo = new RaycastHit { point = p - normal * radius, normal = normal, distance = t, collider = c };
                        break;
                    }
                    t += d;
                }
            }
            return hitInfo.collider != null;
        }

        // Signed distance from p to the collider's surface (negative inside).
        static float Distance(Collider c, Vector3 p)
        {
            SphereCollider sphere = c as SphereCollider;
            if (sphere != null)
            {
                return (p - sphere.bounds.center).magnitude - sphere.bounds.extents.x;
            }
            BoxCollider box = (BoxCollider)c;
            Vector3 s = c.transform.lossyScale;
            Vector3 local = Quaternion.Inverse(c.transform.rotation) * (p - box.transform.TransformPoint(box.center));
            Vector3 q = new Vector3(Mathf.Abs(local.x) - Mathf.Abs(box.size.x * s.x) / 2f, Mathf.Abs(local.y) - Mathf.Abs(box.size.y * s.y) / 2f, Mathf.Abs(local.z) - Mathf.Abs(box.size.z * s.z) / 2f);
            Vector3 outside = new Vector3(Mathf.Max(q.x, 0f), Mathf.Max(q.y, 0f), Mathf.Max(q.z, 0f));
            return outside.magnitude + Mathf.Min(Mathf.Max(q.x, Mathf.Max(q.y, q.z)), 0f);
        }

        // The surface normal near p: the gradient of the distance.
        static Vector3 Normal(Collider c, Vector3 p)
        {
            const float e = 1e-3f;
            return new Vector3(
                Distance(c, p + new Vector3(e, 0f, 0f)) - Distance(c, p - new Vector3(e, 0f, 0f)),
                Distance(c, p + new Vector3(0f, e, 0f)) - Distance(c, p - new Vector3(0f, e, 0f)),
                Distance(c, p + new Vector3(0f, 0f, e)) - Distance(c, p - new Vector3(0f, 0f, e))).normalized;
        }
    }
}
