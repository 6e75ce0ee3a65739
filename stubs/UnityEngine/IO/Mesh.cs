// Stand-in for UnityEngine.Mesh, CombineInstance and MeshFilter: a mesh holds its buffers; CombineMeshes merges meshes
// moved by their matrices into one.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Color[] colors { get; set; } = new Color[0];

        /// <summary>Replaces this mesh's buffers by the given meshes, each moved by its matrix, one after another.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> t = new List<Vector2>();
            List<int> tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                {
                    continue;
                }
                foreach (int index in ci.mesh.triangles)
                {
                    tris.Add(index + v.Count);
                }
                foreach (Vector3 p in ci.mesh.vertices)
                {
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                }
                foreach (Vector3 d in ci.mesh.normals)
                {
                    n.Add(ci.transform.MultiplyVector(d).normalized);
                }
                t.AddRange(ci.mesh.uv);
            }
            vertices = v.ToArray();
            normals = n.Count == v.Count ? n.ToArray() : new Vector3[0];
            uv = t.Count == v.Count ? t.ToArray() : new Vector2[0];
            triangles = tris.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
