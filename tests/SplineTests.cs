// Splines and what follows them: evaluation by parameter and by distance, ends, projection, handles, the spawner and the
// pattern editor's grid, built in code as a scene holds them.
using System.Linq;
using Pathing;
using UnityEngine;
using Xunit;

public class SplineTests
{
    /// <summary>
    /// Creates a Spline on a new object with one node per point. DataChanged is called last so that
    /// the cached samples reflect the type and closure set just before it.
    /// </summary>
    internal static Spline NewSpline(Spline.PathType type, bool closed, params Vector3[] points)
    {
        Spline spline = new GameObject("Spline").AddComponent<Spline>();
        spline.Nodes = points.Select(p => new Spline.Node { Position = p }).ToList();
        spline.Type = type;
        spline.Closed = closed;
        spline.DataChanged();
        return spline;
    }

    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // Compares by Euclidean distance against the tolerance, which defaults to 0.01, and
        // reports both vectors on failure.
        Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void ThroughThreePointsWithTangentAndSpawnedCopies()
    {
        Engine.Reset();
        Spline spline = NewSpline(Spline.PathType.CubicSpline, false, new Vector3(0, 0, 0), new Vector3(5, 0, 5), new Vector3(10, 0, 0));
        spline.transform.position = new Vector3(0, 2, 0);
        // Moving the transform needs another DataChanged call. Positions then come out in world
        // space, lifted by y = 2.
        spline.DataChanged();
        // Evaluate takes a parameter from 0 to 1, while GetPosition takes a distance along the
        // curve. Both agree at the two ends.
        Near(new Vector3(0, 2, 0), spline.Evaluate(0f));
        Near(new Vector3(5, 2, 5), spline.Evaluate(0.5f));
        Near(new Vector3(10, 2, 0), spline.Evaluate(1f));
        Near(new Vector3(0, 2, 0), spline.GetPosition(0f));
        Near(new Vector3(10, 2, 0), spline.GetPosition(spline.TotalLength));
        // The straight chords through the three points add up to 2·√50 ≈ 14.14, so the curve
        // cannot be shorter than that. The upper bound of 17 is loose.
        Assert.InRange(spline.TotalLength, 14.2f, 17f);
        // At the top of the arc the curve runs along +x; at the start it climbs toward +z.
        float top;
        // Project returns the distance along the curve of the nearest point through its out
        // parameter. A point above the apex yields the apex distance.
        spline.Project(new Vector3(5, 2, 9), out top);
        Assert.True(Vector3.Dot(spline.GetTangeant(top), Vector3.right) > 0.9f);
        Assert.True(spline.GetTangeant(0f).z > 0.5f && spline.GetTangeant(0f).x > 0f);
        // On a later segment the tangent is that segment's direction.
        Spline corner = NewSpline(Spline.PathType.Linear, false, Vector3.zero, new Vector3(4, 0, 0), new Vector3(4, 0, 3));
        // The first segment is 4 long, so distance 5.5 lies 1.5 into the second segment, which
        // runs along +z.
        Near(Vector3.forward, corner.GetTangeant(5.5f));
        Near(Vector3.forward, corner.GetTangeantLocal(5.5f));
        // With orientations along the path, the frame at a distance looks along the tangent and sits on the curve.
        spline.FreeOrientation = true;
        // With FreeOrientation on, the frame's origin lies on the curve and its forward axis
        // follows the tangent to within 0.05.
        Matrix4x4 frame = spline.GetMatrix(top);
        Near(spline.GetPosition(top), frame.MultiplyPoint(Vector3.zero));
        Near(spline.GetTangeant(top), frame.MultiplyVector(Vector3.forward), 0.05f);

        GameObject template = new GameObject("Lamp");
        GameObject host = new GameObject("Spawner");
        // The host stays inactive while the private fields are set by reflection. When it is
        // activated, the spawner starts with template, spline and count already filled.
        host.SetActive(false);
        SplineSpawner spawner = host.AddComponent<SplineSpawner>();
        LogicTests.Set(spawner, "template", template);
        LogicTests.Set(spawner, "spline", spline);
        LogicTests.Set(spawner, "count", 3);
        host.SetActive(true);
        for (int i = 0; i < 5; i++)
            Engine.Step(Harness.Frame);
        GameObject[] lamps = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.name == "Lamp(Clone)").Select(t => t.gameObject).ToArray();
        Assert.Equal(3, lamps.Length);
        // Of the three copies, the one at index 1 is expected at the curve's middle point (5, 2,
        // 5).
        Near(new Vector3(5, 2, 5), lamps[1].transform.position);
        Object.Destroy(host);
        Engine.Step(Harness.Frame);
        // Destroying the spawner removes its copies, which is checked one frame later through
        // Unity's null comparison.
        Assert.All(lamps, l => Assert.True(l == null));
    }

    [Fact]
    public void ClosedWrapsOpenClampsAndProjects()
    {
        Engine.Reset();
        Spline square = NewSpline(Spline.PathType.Linear, true, new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4), new Vector3(0, 0, 4));
        // Closed, the square has four sides of 4, so its length is 16. Distance 18 wraps to 2
        // along the first side, giving (2, 0, 0). Distance −2 wraps to 14, which is 2 along the
        // closing side from (0, 0, 4), giving (0, 0, 2).
        Assert.Equal(16f, square.TotalLength, 3);
        Near(new Vector3(2, 0, 0), square.GetPosition(18f));
        Near(new Vector3(0, 0, 2), square.GetPosition(-2f));
        // Opened, the closing side is dropped and the length becomes 12. Distances past either end
        // clamp to the last node or the first node.
        square.Closed = false;
        Assert.Equal(12f, square.TotalLength, 3);
        Near(new Vector3(0, 0, 4), square.GetPosition(20f));
        Near(new Vector3(0, 0, 0), square.GetPosition(-3f));

        float d;
        // The nearest point to (6, 0, 1) is (4, 0, 1) on the second side. Its distance is 4 for
        // the first side plus 1, which is 5.
        Near(new Vector3(4, 0, 1), square.Project(new Vector3(6, 0, 1), out d));
        Assert.Equal(5f, d, 2);
        Near(new Vector3(4, 0, 3), square.Project(new Vector3(6, 0, 1), 2f, out d));
        // Reduced to its first node, the spline has no length left and its one orientation holds everywhere.
        square.Nodes.RemoveRange(1, 3);
        // RemoveRange(1, 3) leaves only the first node, and DataChanged recomputes the length from
        // that single node.
        square.DataChanged();
        Assert.Equal(0f, square.TotalLength);
        Assert.True(square.GetOrientation(1f) == Quaternion.identity);
    }

    [Fact]
    public void LinkedHandlesMirrorReductionAndNodeCopy()
    {
        Engine.Reset();
        Spline spline = NewSpline(Spline.PathType.LinkedBezier, false, Vector3.zero, new Vector3(0, 0, 10));
        Spline.Node node = spline.Nodes[0];
        node.HandleA.Position = new Vector3(0, 0, 3);
        // On a LinkedBezier, moving handle A moves handle B to the opposite side of the node, here
        // to (0, 0, −1).
        Near(new Vector3(0, 0, -1), node.HandleB.Position);
        spline.Type = Spline.PathType.FreeBezier;
        node.HandleA.Position = new Vector3(2, 0, 0);
        // Once the type is FreeBezier, moving A leaves B where it was.
        Near(new Vector3(0, 0, -1), node.HandleB.Position);

        // A straight run keeps only its ends once nearly collinear samples are reduced.
        Spline line = NewSpline(Spline.PathType.CubicSpline, false, Vector3.zero, new Vector3(0, 0, 5), new Vector3(0, 0, 10));
        // Unreduced, the two segments give 2·Precision samples. With reduction on, the nearly
        // collinear samples of this straight run are dropped.
        Assert.True(line.CachedPosition.Length < 2 * line.Precision);
        line.Reduction = false;
        Assert.Equal(2 * line.Precision, line.CachedPosition.Length);

        // A copied node keeps its orientation and gets its own copy of its data.
        node.Orientation = Quaternion.Euler(0, 90, 0);
        node.Data = spline.gameObject.AddComponent<Marker>();
        ((Marker)node.Data).id = 7;
        Spline.Node copy = node.Copy();
        Assert.True(copy.Orientation == node.Orientation);
        // Copy gives the new node its own data component, which carries the same id.
        Assert.NotSame(node.Data, copy.Data);
        Assert.Equal(7, ((Marker)copy.Data).id);
    }

    /// <summary>
    /// A minimal SplineData subclass with one field, used to check that a node copy duplicates its
    /// data.
    /// </summary>
    class Marker : SplineData
    {
        public int id;
    }

    [Fact]
    public void PatternEditorSnapsCoordinatesOntoItsGrid()
    {
        Engine.Reset();
        Spline spline = NewSpline(Spline.PathType.Linear, false, Vector3.zero, new Vector3(0, 0, 10));
        SplinePatturnEditor editor = new GameObject("Pattern").AddComponent<SplinePatturnEditor>();
        editor.spline = spline;
        GameObject block = new GameObject("Block");
        block.transform.parent = editor.transform;
        SplineCoordinate c = block.AddComponent<SplineCoordinate>();
        c.Distance = 3;
        c.Binormal = 2;
        c.Height = 1;
        // After a frame the editor places the block from its coordinates. Distance 3 becomes z =
        // 3, height 1 becomes y = 1, and a binormal of 2 comes out as x = 1 on the editor's grid.
        Engine.Step(Harness.Frame);
        Assert.Equal(3f, block.transform.position.z, 2);
        Assert.Equal(1f, block.transform.position.y, 2);
        Assert.Equal(1f, block.transform.position.x, 2);
    }
}
