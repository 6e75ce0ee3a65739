/*
 * Appends Count copies of the current mesh, each moved to the centroid of a triangle of
 * DistributionMesh. Snapshots keep the copies from including earlier copies. The original is copy
 * zero, so copy i starts at vertex verts.Length * (i + 1).
 */
using UnityEngine;

public class Scatter : Modifier {

    public Mesh DistributionMesh;

    public int Count;

    public Scatter() {
        Name = "Scatter";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        Vector3[] verts = modifiableMesh.VertexBuffer.ToArray();
        int[] tris = modifiableMesh.IndexBuffer.ToArray();
        Vector2[] uvs = modifiableMesh.UvBuffer.ToArray();

        for (int i = 0; i < Count; i++) {
            int triCount = DistributionMesh.triangles.Length / 3;
            // The triangle index steps by 354 modulo triCount; with 100 triangles it picks 0, 54,
            // 8. DistributionMesh needs at least one triangle.
            int a = ((i * 354) % triCount);

            int c0 = DistributionMesh.triangles[a * 3];
            int c1 = DistributionMesh.triangles[a * 3 + 1];
            int c2 = DistributionMesh.triangles[a * 3 + 2];

            Vector3 center = (DistributionMesh.vertices[c0] + DistributionMesh.vertices[c1] + DistributionMesh.vertices[c2]);
            center *= .33333333f;

            for (int j = 0; j < verts.Length; j++) {
                modifiableMesh.VertexBuffer.Add(verts[j] + center);
            }
            modifiableMesh.UvBuffer.AddRange(uvs);

            for (int j = 0; j < tris.Length; j++) {
                modifiableMesh.IndexBuffer.Add(tris[j] + (verts.Length * (i + 1)));
            }
        }
    }
}
