using UnityEngine;

public static class Math2D
{
    /// <summary>
    /// True if p lies strictly inside the triangle a, b, c, in the XY plane (either winding).
    /// </summary>
    public static bool PointTriangleIntersection(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
    {
        float d1 = Side(p, a, b);
        float d2 = Side(p, b, c);
        float d3 = Side(p, c, a);
        return (d1 > 0 && d2 > 0 && d3 > 0) || (d1 < 0 && d2 < 0 && d3 < 0);
    }

    private static float Side(Vector3 p, Vector3 a, Vector3 b)
    {
        return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
    }
}
