// Procedural meshes: the modifier steps on a ModifiableMesh, the loft with its caps, prefabs scattered over a surface
// and the combiner, built in code as a scene holds them.
using System.Collections.Generic;
using System.Linq;
using Pathing;
using UnityEngine;
using ViewPort2DNameSpace;
using Xunit;

public class MeshTests
{
    static Mesh Cube()
    {
        List<Vector3> v = new List<Vector3>();
        for (int i = 0; i < 8; i++)
            v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
        return new Mesh { vertices = v.ToArray(), triangles = new[] { 0, 2, 1, 1, 2, 3 }, uv = v.Select(p => new Vector2(p.x, p.y)).ToArray() };
    }

    static ModifiableMesh Run(Mesh mesh, Modifier modifier)
    {
        ModifiableMesh m = new ModifiableMesh();
        m.AquireMesh(mesh);
        modifier.Modify(ref m);
        return m;
    }

    static Vector3 Normal(List<Vector3> v, List<int> t, int tri)
    {
        return Vector3.Cross(v[t[tri + 1]] - v[t[tri]], v[t[tri + 2]] - v[t[tri]]).normalized;
    }

    [Fact]
    public void TwistTurnsTheTopByItsAngleAboutTheChosenAxis()
    {
        Mesh twisted = Run(Cube(), new Twist { Axis = Axis.Y, Angle = 90f, Distance = 2f }).ToMesh();
        // Top corner (0.5, 0.5, 0.5): |y| * Distance * Angle = 90 degrees about +y (left-handed: +x turns to -z).
        SplineTests.Near(new Vector3(0.5f, 0.5f, -0.5f), twisted.vertices[7]);
        Assert.Equal(8, twisted.uv.Length);
        // About X the top corner turns in the YZ plane instead; an empty axis leaves the mesh alone.
        SplineTests.Near(new Vector3(0.5f, -0.5f, 0.5f), Run(Cube(), new Twist { Axis = Axis.X, Angle = 90f, Distance = 2f }).VertexBuffer[7]);
        SplineTests.Near(Cube().vertices[7], Run(Cube(), new Twist { Axis = Axis.None, Angle = 90f, Distance = 2f }).VertexBuffer[7]);
    }

    [Fact]
    public void ModifiersMoveOrAppendVerticesKeepingUvsAligned()
    {
        ModifiableMesh mirrored = Run(Cube(), new Symmetry { axis = Axis.X, Offset = new Vector3(0, 0, 3) });
        Assert.Equal(16, mirrored.VertexBuffer.Count);
        Assert.Equal(16, mirrored.UvBuffer.Count);
        SplineTests.Near(new Vector3(-0.5f, 0.5f, 3.5f), mirrored.VertexBuffer[15]);
        Assert.Equal(new[] { 9, 10, 8 }, mirrored.IndexBuffer.Skip(6).Take(3));

        Mesh ground = new Mesh { vertices = new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(0, 0, 3) }, triangles = new[] { 0, 1, 2 } };
        ModifiableMesh scattered = Run(Cube(), new global::Scatter { DistributionMesh = ground, Count = 2 });
        Assert.Equal(24, scattered.VertexBuffer.Count);
        Assert.Equal(24, scattered.UvBuffer.Count);
        SplineTests.Near(new Vector3(0.5f, -0.5f, 0.5f), scattered.VertexBuffer[8]);
        Assert.Equal(8 + 1, scattered.IndexBuffer[6 + 2]);

        // Stretch: y = 0.5 from Height -1.5 gives a factor 4 on x and z, at full amount.
        SplineTests.Near(new Vector3(2f, 0.5f, 2f), Run(Cube(), new Stretch { Amount = 1f, Height = -1.5f }).VertexBuffer[7]);
        // Ripple: a quarter wave at the corner's distance pushes it by Amp along Direction.
        Vector3 corner = Cube().vertices[7];
        SplineTests.Near(corner + Vector3.up * 2f, Run(Cube(), new Ripple { Direction = Vector3.up, Amp = 2f, Freq = Mathf.PI / 2f / corner.magnitude }).VertexBuffer[7]);
        // Turbulance: one pass of sines, x from y, y from z, z from the new x: here +1, +1, -1, blended half way.
        SplineTests.Near(new Vector3(1f, 1f, 0f), Run(Cube(), new Turbulance { Amount = 0.5f, Freq = Mathf.PI, Amp = 1f, iteration = 1 }).VertexBuffer[7]);
    }

    [Fact]
    public void AnotherMeshAppendsAfterTheFirstAndNormalsAndColorsReachTheMesh()
    {
        ModifiableMesh m = new ModifiableMesh();
        m.AquireMesh(Cube());
        m.AquireMesh(Cube(), false);
        Assert.Equal(new[] { 8, 10, 9 }, m.IndexBuffer.Skip(6).Take(3));

        Mesh lit = Cube();
        lit.normals = lit.vertices.Select(p => p.normalized).ToArray();
        lit.colors = lit.vertices.Select(p => Color.red).ToArray();
        m.AquireMesh(lit);
        Mesh made = m.ToMesh();
        Assert.Equal(lit.normals, made.normals);
        Assert.Equal(lit.colors, made.colors);
    }

    [Fact]
    public void LinesMeetWhereTheyCrossAndParallelLinesKeepTheirDistance()
    {
        // The x axis and the vertical line through x = 2 cross at (2, 0, 0).
        SplineTests.Near(new Vector3(2, 0, 0), Math3D.LineLineIntersection(Vector3.zero, Vector3.right, new Vector3(2, -1, 0), new Vector3(2, 1, 0)));
        Assert.Equal(3f, Math3D.LineLineDistance(Vector3.zero, Vector3.right, new Vector3(0, 3, 0), new Vector3(1, 3, 0)), 3);
        // Parallel lines: line A's point nearest line B's first point, and no angle between them.
        SplineTests.Near(new Vector3(1, 0, 0), Math3D.LineLineIntersection(Vector3.zero, Vector3.right, new Vector3(1, 3, 0), new Vector3(2, 3, 0)));
        Assert.Equal(0f, Math3D.LineLineAngle(Vector3.zero, new Vector3(3, 3, 0), new Vector3(0, 1, 0), new Vector3(3, 4, 0)), 3);
        // A point of the line, its first point included, is on it.
        Assert.True(Math3D.IsPointOnLine(new Vector3(1, 0, 0), new Vector3(2, 1, 1), new Vector3(3, 2, 2)));
        Assert.True(Math3D.IsPointOnLine(new Vector3(1, 0, 0), new Vector3(2, 1, 1), new Vector3(1, 0, 0)));
    }

    [Fact]
    public void LoftMakesAClosedTubeWithOutwardCapsAndClipsAConcaveOutline()
    {
        Engine.Reset();
        Spline spline = SplineTests.NewSpline(Spline.PathType.Linear, false, Vector3.zero, new Vector3(0, 0, 10));
        // An L-shaped outline, counter-clockwise, with straight segments (area 3).
        Vector3[] corners = { new Vector3(0, 0), new Vector3(2, 0), new Vector3(2, 1), new Vector3(1, 1), new Vector3(1, 2), new Vector3(0, 2) };
        BezierCurve outline = new BezierCurve { Precision = 1 };
        for (int i = 0; i < corners.Length; i++)
            outline.Nodes.AddRange(new[] { corners[i], corners[i], corners[(i + 1) % corners.Length] });
        Loft loft = new Loft { Spline = spline, Curve = outline, segs = 5 };
        ModifiableMesh m = new ModifiableMesh();
        loft.Modify(ref m);

        List<Vector3> v = m.VertexBuffer;
        List<int> t = m.IndexBuffer;
        Assert.Equal(v.Count, m.UvBuffer.Count);
        int ring = 7, sides = 4 * 6 * 6;
        Assert.Equal(new Vector2(1f, 1f), m.UvBuffer[5 * ring - 1]);
        // Each wall faces out of the outline: right of its edge, the outline running counter-clockwise.
        for (int i = 0; i < sides; i += 3)
        {
            int edge = i / 6 % 6;
            Vector3 d = (corners[(edge + 1) % 6] - corners[edge]).normalized;
            SplineTests.Near(new Vector3(d.y, -d.x, 0f), Normal(v, t, i));
        }
        // Each cap is the outline in n - 2 triangles covering its area, facing out of its end.
        Assert.Equal(sides + 2 * 3 * 4, t.Count);
        for (int cap = 0; cap < 2; cap++)
        {
            float area = 0f;
            for (int i = sides + cap * 12; i < sides + cap * 12 + 12; i += 3)
            {
                float part = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).magnitude / 2f;
                area += part;
                // The reflex corner lies on one diagonal here, which leaves one flat triangle.
                if (part > 1e-4f)
                    Assert.Equal(cap == 0 ? -1f : 1f, Normal(v, t, i).z, 3);
                Assert.Equal(cap == 0 ? 0f : 10f, v[t[i]].z, 3);
            }
            Assert.Equal(3f, area, 3);
        }

        // Along a spline that runs the other way the caps are cut the same.
        loft.Spline = SplineTests.NewSpline(Spline.PathType.Linear, false, new Vector3(0, 0, 10), Vector3.zero);
        loft.Modify(ref m);
        Assert.Equal(sides + 2 * 3 * 4, m.IndexBuffer.Count);

        // Drawn clockwise, the outline loses its notch and then no corner is cut; the cut triangle keeps its UVs.
        outline.Nodes.Reverse();
        loft.Modify(ref m);
        Assert.Equal(m.VertexBuffer.Count, m.UvBuffer.Count);
    }

    static GameObject Part(string name, Transform parent, Vector3 position, Material material)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = position;
        go.AddComponent<MeshFilter>().sharedMesh = Cube();
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        return go;
    }

    [Fact]
    public void CombinerMakesOneMeshPerSharedMaterialAndScatterCombinesItsPrefabs()
    {
        Engine.Reset();
        Material stone = new Material(Shader.Find("Standard")) { name = "Stone" };
        Material wood = new Material(Shader.Find("Standard")) { name = "Wood" };
        GameObject house = new GameObject("House");
        house.transform.position = new Vector3(10, 0, 0);
        GameObject a = Part("A", house.transform, new Vector3(10, 0, 0), stone);
        Part("B", house.transform, new Vector3(12, 0, 0), stone);
        Part("C", house.transform, new Vector3(14, 0, 0), wood);

        Transform root = MeshCombiner.CombineChildren(house.transform);
        Assert.Equal(new[] { "Combined_Stone" }, root.Cast<Transform>().Select(c => c.name));
        Mesh combined = root.Find("Combined_Stone").GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal("Stone_MeshCombined", combined.name);
        Assert.Equal(16, combined.vertices.Length);
        Assert.Equal(12, combined.triangles.Length);
        Assert.Equal(8, combined.triangles[6]);
        SplineTests.Near(new Vector3(2.5f, 0.5f, 0.5f), combined.vertices[15]);
        Assert.False(a.GetComponent<MeshRenderer>().enabled);

        GameObject field = new GameObject("Field");
        field.AddComponent<MeshFilter>().sharedMesh = new Mesh
        {
            vertices = new[] { Vector3.zero, new Vector3(4, 0, 0), new Vector3(0, 0, 4) },
            triangles = new[] { 0, 2, 1 },
            normals = new[] { Vector3.up, Vector3.up, Vector3.up },
            tangents = new[] { new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, 1) }
        };
        procedural.Scatter scatter = field.AddComponent<procedural.Scatter>();
        scatter.UseNormals = 1f;
        scatter.objects.Add(Part("Rock", null, Vector3.zero, stone));
        scatter.Generate(5, field.GetComponent<MeshFilter>());
        Engine.Step(Harness.Frame);
        Transform scattered = field.transform.Find("CombinedScatter_Field");
        Mesh rocks = scattered.Find("Combined_Stone").GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(5 * 8, rocks.vertices.Length);
        Assert.All(rocks.vertices, p => Assert.InRange(p.x + p.z, -1.5f, 5.5f));
        Assert.Null(field.transform.Find("Scatter_Field"));
        Assert.Empty(scatter.objects);

        // A surface without tangents takes the prefabs too.
        GameObject bare = new GameObject("Bare");
        bare.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = field.GetComponent<MeshFilter>().sharedMesh.vertices, triangles = new[] { 0, 2, 1 }, normals = new[] { Vector3.up, Vector3.up, Vector3.up } };
        procedural.Scatter plain = bare.AddComponent<procedural.Scatter>();
        plain.objects.Add(Part("Rock", null, Vector3.zero, stone));
        plain.Generate(2, bare.GetComponent<MeshFilter>());
        Engine.Step(Harness.Frame);
        Assert.Equal(2 * 8, bare.transform.Find("CombinedScatter_Bare/Combined_Stone").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
    }
}
