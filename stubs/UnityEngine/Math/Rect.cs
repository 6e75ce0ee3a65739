// Stand-in for UnityEngine.Rect: an axis-aligned 2D rectangle given by its corner and size.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned rectangle given by its corner x, y and its size. Contains takes in the low
    /// edges but not the high ones, so Rect(0, 0, 10, 10) contains (0, 0) but not (10, 5).
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float xPos;
        private float yPos;
        private float w;
        private float h;

        public Rect(float x, float y, float width, float height)
        {
            xPos = x;
            yPos = y;
            w = width;
            h = height;
        }

        public float x
        {
            get { return xPos; }
            set { xPos = value; }
        }

        public float y
        {
            get { return yPos; }
            set { yPos = value; }
        }

        public float width
        {
            get { return w; }
            set { w = value; }
        }

        public float height
        {
            get { return h; }
            set { h = value; }
        }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }

        public static bool operator ==(Rect a, Rect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Rect a, Rect b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Rect other)
        {
            return xPos.Equals(other.xPos) && yPos.Equals(other.yPos) && w.Equals(other.w) && h.Equals(other.h);
        }

        public override bool Equals(object obj)
        {
            return obj is Rect other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(xPos, yPos, w, h);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", xPos, yPos, w, h);
        }
    }
}
