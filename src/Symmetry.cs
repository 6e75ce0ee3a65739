/*
 * Appends a mirrored copy of the whole mesh. Every vertex has the chosen axis component negated
 * and then Offset added, and every triangle is repeated with its indices shifted by the original
 * vertex count. The arrays are snapshotted first, so the loops read only the original data while
 * the buffers grow. An axis other than X, Y or Z adds nothing.
 */
using UnityEngine;

public class Symmetry : Modifier {

    public Vector3 Offset;
    public int Count;
    public Axis axis;

    public Symmetry() {
        Name = "Symmetry";
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        Vector3[] verts = modifiableMesh.VertexBuffer.ToArray();
        int[] tris = modifiableMesh.IndexBuffer.ToArray();
        Vector2[] uvs = modifiableMesh.UvBuffer.ToArray();

        if (axis == Axis.X) {
            for (int c = 0; c < verts.Length; c++) {
                Vector3 tmpVec3;
                tmpVec3 = new Vector3();
                tmpVec3.x = verts[c].x * -1;
                tmpVec3.y = verts[c].y;
                tmpVec3.z = verts[c].z;
                modifiableMesh.VertexBuffer.Add(tmpVec3 + Offset);
            }
            modifiableMesh.UvBuffer.AddRange(uvs);

            // Mirroring flips handedness, so each triangle's order is reversed to keep the copy
            // facing the same way as the original. Triangle 0, 1, 2 in a 4-vertex mesh becomes 6,
            // 5, 4. The index buffer must hold whole triangles.
            for (int i = 0; i < tris.Length; i += 3) {
                modifiableMesh.IndexBuffer.Add(tris[i + 2] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i + 1] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i] + verts.Length);
            }

        } else if (axis == Axis.Y) {

            for (int c = 0; c < verts.Length; c++) {

                Vector3 tmpVec3;
                tmpVec3 = new Vector3();
                tmpVec3.x = verts[c].x;
                tmpVec3.y = verts[c].y * -1;
                tmpVec3.z = verts[c].z;
                modifiableMesh.VertexBuffer.Add(tmpVec3 + Offset);
            }
            modifiableMesh.UvBuffer.AddRange(uvs);

            for (int i = 0; i < tris.Length; i += 3) {
                modifiableMesh.IndexBuffer.Add(tris[i + 2] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i + 1] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i] + verts.Length);
            }
        } else if (axis == Axis.Z) {

            for (int c = 0; c < verts.Length; c++) {

                Vector3 tmpVec3;
                tmpVec3 = new Vector3();
                tmpVec3.x = verts[c].x;
                tmpVec3.y = verts[c].y;
                tmpVec3.z = verts[c].z * -1;
                modifiableMesh.VertexBuffer.Add(tmpVec3 + Offset);
            }
            modifiableMesh.UvBuffer.AddRange(uvs);

            for (int i = 0; i < tris.Length; i += 3) {
                modifiableMesh.IndexBuffer.Add(tris[i + 2] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i + 1] + verts.Length);
                modifiableMesh.IndexBuffer.Add(tris[i] + verts.Length);
            }
        }
    }
}
