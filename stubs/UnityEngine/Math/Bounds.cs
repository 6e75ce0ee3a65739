// Stand-in for UnityEngine.Bounds: an axis-aligned box by centre and size.
using System;

namespace UnityEngine
{
    public struct Bounds : IEquatable<Bounds>
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents
        {
            get { return size * 0.5f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        public bool Intersects(Bounds other)
        {
            return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y && min.z <= other.max.z && max.z >= other.min.z;
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
        }

        public static bool operator ==(Bounds a, Bounds b)
        {
            return a.center == b.center && a.size == b.size;
        }

        public static bool operator !=(Bounds a, Bounds b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Goes through ==, whereas Unity's Bounds.Equals compares center and extents exactly,
        /// field by field.
        /// </summary>
        public bool Equals(Bounds other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Bounds other && this == other;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(center, size);
        }
    }
}
