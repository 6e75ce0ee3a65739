using System;
using System.Collections.Generic;
using UnityEngine;

namespace ViewPort2DNameSpace
{
    /// <summary>
    /// A closed 2D outline (x, y; z = 0) made of cubic bezier segments. Nodes holds, for each segment in
    /// turn, its start point and its two handles: [p0, h0, h1, p1, h2, h3, p2, ...]; the last segment ends
    /// at the first point.
    /// </summary>
    [Serializable]
    public class BezierCurve
    {
        public List<Vector3> Nodes = new List<Vector3>();
        /// <summary>
        /// Points sampled per segment.
        /// </summary>
        public int Precision = 8;

        /// <summary>
        /// The sampled outline, a new array on each call.
        /// </summary>
        public Vector3[] Points
        {
            get
            {
                List<Vector3> points = new List<Vector3>();
                for (int s = 0; s + 2 < Nodes.Count; s += 3)
                {
                    Vector3 p0 = Nodes[s], h0 = Nodes[s + 1], h1 = Nodes[s + 2], p1 = Nodes[(s + 3) % Nodes.Count];
                    for (int i = 0; i < Precision; i++)
                    {
                        float t = (float)i / Precision, u = 1 - t;
                        Vector3 p = u * u * u * p0 + 3 * u * u * t * h0 + 3 * u * t * t * h1 + t * t * t * p1;
                        points.Add(new Vector3(p.x, p.y, 0));
                    }
                }
                return points.ToArray();
            }
        }

        /// <summary>
        /// The sampled outline with its first point repeated at the end.
        /// </summary>
        public Vector3[] PointsClosed
        {
            get
            {
                List<Vector3> points = new List<Vector3>(Points);
                if (points.Count > 0)
                    points.Add(points[0]);
                return points.ToArray();
            }
        }
    }
}
