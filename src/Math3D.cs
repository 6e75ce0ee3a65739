using UnityEngine;

public static class Math3D {
    const float THRESHOLD = 0.001f;
    // 3D Math Functions
    /// <summary>
    /// Calculates orthogonal projection of point onto line.
    /// </summary>
    /// <returns>projected point</returns>
    /// <param name="linePointA">point on a line used to define it. Often used as a line origin.</param>
    /// <param name="linePointB">point on a line used to define it. Often used as a direction from origin.</param>
    /// <param name="point">the point to be projected onto the line</param>
    public static Vector3
    PointLineProjection(Vector3 linePointA, Vector3 linePointB, Vector3 point)
    {
        Vector3 line = linePointB - linePointA;
        Vector3 fromLine = point - linePointA;
        float dot = Vector3.Dot(line.normalized, fromLine.normalized);
        return linePointA + line * (dot * (fromLine.magnitude / line.magnitude));
    }

    /// <summary>
    /// Calculates orthogonal distance of point from line.
    /// </summary>
    /// <returns>distance</returns>
    /// <param name="linePointA">point on a line used to define it. Often used as a line origin.</param>
    /// <param name="linePointB">point on a line used to define it. Often used as a direction from origin.</param>
    /// <param name="point">the point to find distance from</param>
    public static float
    PointLineDistance(Vector3 linePointA, Vector3 linePointB, Vector3 point)
    {
        Vector3 line = linePointB - linePointA;
        Vector3 fromLine = point - linePointA;
        return Vector3.Cross(line, fromLine).magnitude / line.magnitude;
    }

    /// <summary>
    /// Finds out if point passed is on deifned infinite line.
    /// </summary>
    /// <returns>True if point is on the line, otherwise false.</returns>
    /// <param name="linePointA">point on a line used to define it. Often used as a line origin.</param>
    /// <param name="linePointB">point on a line used to define it. Often used as a direction from origin.</param>
    /// <param name="point">test point</param>
    public static bool
    IsPointOnLine(Vector3 linePointA, Vector3 linePointB, Vector3 point)
    {
        Vector3 line = linePointB - linePointA;
        Vector3 fromLine = point - linePointA;
        float cohesion = 1.0f - Mathf.Abs(Vector3.Dot(line.normalized, fromLine.normalized));
        return Vector3.SqrMagnitude(fromLine.normalized) <= THRESHOLD || cohesion <= THRESHOLD;
    }

    /// <summary>
    /// Finds out if point passed is on segment.
    /// </summary>
    /// <returns>True if point is on segment, otherwise false.</returns>
    /// <param name="pointA">point defining the beginning of the segment.</param>
    /// <param name="pointB">point defining the end of the line segment.</param>
    /// <param name="point">test point</param>
    public static bool
    IsPointOnSegment(Vector3 pointA, Vector3 pointB, Vector3 point)
    {
        Vector3 line = Vector3.Normalize(pointB - pointA);
        Vector3 composite1 = Vector3.Normalize(point - pointA);
        Vector3 composite2 = Vector3.Normalize(point - pointB);
        if (Vector3.SqrMagnitude(composite1) <= THRESHOLD ||
            Vector3.SqrMagnitude(composite2) <= THRESHOLD) {
            return true;
        }
        float cohesion1 = 1.0f - Vector3.Dot(line, composite1);
        float cohesion2 = 1.0f - Vector3.Dot(-line, composite2);
        if (cohesion1 <= THRESHOLD && cohesion1 >= -THRESHOLD &&
            cohesion2 <= THRESHOLD && cohesion2 >= -THRESHOLD) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calculates intersection between two lines in 3D.
    /// If there is no intersection the point returned is
    /// the point on line A closest to line B.
    /// </summary>
    /// <returns>Instersection point of two 3D lines</returns>
    /// <param name="lineAPointA">point defining line A</param>
    /// <param name="lineAPointB">point defining line A</param>
    /// <param name="lineBPointA">point defining line B</param>
    /// <param name="lineBPointB">point defining line B</param>
    public static Vector3
    LineLineIntersection(Vector3 lineAPointA, Vector3 lineAPointB,
                         Vector3 lineBPointA, Vector3 lineBPointB)
    {
        Vector3 lineA = lineAPointB - lineAPointA;
        Vector3 lineB = lineBPointB - lineBPointA;
        Vector3 lineC = lineBPointA - lineAPointA;
        Vector3 cross = Vector3.Cross(lineA, lineB);
        Vector3 cross1 = Vector3.Cross(lineC, lineB);
        if (cross == Vector3.zero) {
            return PointLineProjection(lineAPointA, lineAPointB, lineBPointA);
        }
        return lineAPointA + lineA * (Vector3.Dot(cross1, cross) / Mathf.Pow(cross.magnitude, 2));
    }

    /// <summary>
    /// Calculates distance between two lines in 3D.
    /// </summary>
    /// <returns>Distance between the lines</returns>
    /// <param name="lineAPointA">point defining line A</param>
    /// <param name="lineAPointB">point defining line A</param>
    /// <param name="lineBPointA">point defining line B</param>
    /// <param name="lineBPointB">point defining line B</param>
    public static float
    LineLineDistance(Vector3 lineAPointA, Vector3 lineAPointB,
                         Vector3 lineBPointA, Vector3 lineBPointB)
    {
        Vector3 lineA = lineAPointB - lineAPointA;
        Vector3 lineB = lineBPointB - lineBPointA;
        Vector3 lineC = lineBPointA - lineAPointA;
        Vector3 cross = Vector3.Cross(lineA, lineB);
        if (cross == Vector3.zero) {
            return PointLineDistance(lineAPointA, lineAPointB, lineBPointA);
        }
        return Mathf.Abs(Vector3.Dot(lineC, cross)/cross.magnitude);
    }

    /// <summary>
    /// Calculates angle between two lines in 3D.
    /// </summary>
    /// <returns>angle in degrees</returns>
    /// <param name="lineAPointA">point defining line A</param>
    /// <param name="lineAPointB">point defining line A</param>
    /// <param name="lineBPointA">point defining line B</param>
    /// <param name="lineBPointB">point defining line B</param>
    public static float
    LineLineAngle(Vector3 lineAPointA, Vector3 lineAPointB,
                     Vector3 lineBPointA, Vector3 lineBPointB)
    {
        Vector3 lineA = lineAPointB - lineAPointA;
        Vector3 lineB = lineBPointB - lineBPointA;
        float angleBetween = Mathf.Acos(Mathf.Clamp(Vector3.Dot(lineA.normalized, lineB.normalized), -1f, 1f)) * Mathf.Rad2Deg;
        if (angleBetween < 90f) {
            return angleBetween;
        }
        else {
            return 180f - angleBetween;
        }
    }

    /// <summary>
    /// Calculates orthogonal projection of point onto plane.
    /// </summary>
    /// <returns>projected point</returns>
    /// <param name="planePointA">first point used to define a plane</param>
    /// <param name="planePointB">second point used to define a plane</param>
    /// <param name="planePointC">third point used to define a plane</param>
    /// <param name="point">the point to be projected onto the plane</param>
    public static Vector3
    PointPlaneProjection(Vector3 planePointA, Vector3 planePointB, Vector3 planePointC, Vector3 point)
    {
        Vector3 planeNormal = Vector3.Cross(planePointB - planePointA, planePointC - planePointA).normalized;
        return point + Vector3.Dot(planePointA - point, planeNormal) * planeNormal;
    }

    /// <summary>
    /// Calculates orthogonal distance of point from plane.
    /// </summary>
    /// <returns>distance</returns>
    /// <param name="planePointA">first point used to define a plane</param>
    /// <param name="planePointB">second point used to define a plane</param>
    /// <param name="planePointC">third point used to define a plane</param>
    /// <param name="point">the point to find distance from</param>
    public static float
    PointPlaneDistance(Vector3 planePointA, Vector3 planePointB, Vector3 planePointC, Vector3 point)
    {
        Vector3 planeNormal = Vector3.Cross(planePointB - planePointA, planePointC - planePointA).normalized;
        return (Vector3.Dot(planePointA - point, planeNormal) * planeNormal).magnitude;
    }

    /// <summary>
    /// Calculates intersection point between a line and a plane.
    /// </summary>
    /// <returns>point of intersection, if no intersection occurs -
    /// returns NaN for line parallel to plane and PositiveInfinity for line within the plane, test with float.IsNaN()</returns>
    /// <param name="planePoint">a point on the plane</param>
    /// <param name="planeNormal">plane normal direction vector</param>
    /// <param name="linePoint">a point on the line</param>
    /// <param name="lineDirection">line direction vector</param>
    public static Vector3
    LinePlaneIntersection(Vector3 planePoint, Vector3 planeNormal,
                          Vector3 linePoint, Vector3 lineDirection)
    {
        lineDirection = lineDirection.normalized;
        float d = Vector3.Dot(planePoint - linePoint, planeNormal);
        float dot = Vector3.Dot(lineDirection, planeNormal);
        if (Mathf.Approximately(dot, 0f))
        {
            if (Mathf.Approximately(d, 0f))
            {
                return new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            }
            else
            {
                return new Vector3(float.NaN, float.NaN, float.NaN);
            }
        }
        else
        {
            float t = d / dot;
            return linePoint + (t * lineDirection);
        }
    }

    /// <summary>
    /// Finds intersection point between ray and triangle.
    /// </summary>
    /// <returns>True if intersection is found, false if intersection behind ray or no intersection.</returns>
    /// <param name="origin">ray origin</param>
    /// <param name="direction">ray direction</param>
    /// <param name="pA">point A of the triangle</param>
    /// <param name="pB">point B of the triangle</param>
    /// <param name="pC">point C of the triangle</param>
    /// <param name="position">out Vector3 intersection position</param>
    public static bool
    RayTriangleIntersection(Vector3 origin, Vector3 direction,
                            Vector3 pA, Vector3 pB, Vector3 pC, out Vector3 position) {
        position = Vector3.zero;
        Vector3 a = pB - pA;
        Vector3 b = pC - pA;
        Vector3 cross = Vector3.Cross(direction, b);
        float det = Vector3.Dot(a, cross);
        if (det > -THRESHOLD && det < THRESHOLD) {
            return false;
        }
        float invDet = 1.0f / det;
        Vector3 aP0 = origin - pA;
        float u = invDet * Vector3.Dot(aP0, cross);
        if (u < 0.0f || u > 1.0f) {
            return false;
        }
        Vector3 cross2 = Vector3.Cross(aP0, a);
        float v = invDet * Vector3.Dot(direction, cross2);
        if (v < 0.0f || u + v > 1.0f) {
            return false;
        }
        float dist = invDet * Vector3.Dot(b, cross2);
        if (dist > THRESHOLD) { // NOTE > instead of >= (degenerate)
            position = origin + direction * dist;
            return true;
        }
        return false;
    }
}
