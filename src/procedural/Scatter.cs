/*
 * Spawns random prefabs at random points on a MeshFilter's mesh. Each one is oriented by blending
 * its own rotation toward the surface frame and then toward a random rotation, and given a random
 * scale. The instances are gathered under a temporary parent. MeshCombiner.CombineChildren merges
 * them into one child, and the temporary parent is then destroyed. Generate empties objects
 * afterwards, so each filling of that list serves one call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace procedural
{
    public class Scatter : MonoBehaviour
    {
        /// <summary>
        /// Start draws the count with integer Random.Range, so CountMax itself is never reached.
        /// </summary>
        public int CountMin;
        public int CountMax;

        /// <summary>
        /// Distance each instance is pushed out along the world-space surface normal.
        /// </summary>
        public float PositionOffset;

        /// <summary>
        /// 0 keeps the prefab's own rotation and 1 aligns it fully to the surface.
        /// </summary>
        [Range(0f, 1f)]
        public float UseNormals;
        /// <summary>
        /// Scale is multiplied by 1 plus a random value in ±ScaleRandomness; 0.5 gives a factor of
        /// 0.5 to 1.5.
        /// </summary>
        [Range(0f, 10f)]
        public float ScaleRandomness;
        [Range(0f, 1f)]
        public float RotRandomness;

        public List<GameObject> objects = new List<GameObject>();
        public bool GenerateOnStart = true;

        private void Start()
        {
            int count = UnityEngine.Random.Range(CountMin, CountMax);
            if (GenerateOnStart)
            {
                Generate(count, GetComponent<MeshFilter>());
            }
        }

        public void Generate(int count, MeshFilter target)
        {
            int[] triangles = target.sharedMesh.triangles;
            Vector3[] vertices = target.sharedMesh.vertices;
            Vector3[] normals = target.sharedMesh.normals;
            Vector4[] tangents = target.sharedMesh.tangents;

            // to organize the scatter in pre-combine stage
            var parentContainer = new GameObject("Scatter_" + this.name);
            parentContainer.transform.parent = transform;

            for (int i = 0; i < count; i++)
            {
                // Picks a whole triangle and takes its first index. With 12 indices, Range(0,4)
                // gives idx 0, 3, 6 or 9.
                int idx = UnityEngine.Random.Range(0, (triangles.Length / 3)) * 3;

                int idxA = triangles[idx];
                int idxB = triangles[idx + 1];
                int idxC = triangles[idx + 2];

                Vector3 vertexA = vertices[idxA];
                Vector3 vertexB = vertices[idxB];
                Vector3 vertexC = vertices[idxC];

                Vector3 normalA = normals[idxA];
                Vector3 normalB = normals[idxB];
                Vector3 normalC = normals[idxC];

                // Without mesh tangents, all three corners use edge A to B, so the tangent is that
                // edge.
                Vector3 tangentA = tangents.Length > 0 ? (Vector3)tangents[idxA] : vertexB - vertexA;
                Vector3 tangentB = tangents.Length > 0 ? (Vector3)tangents[idxB] : vertexB - vertexA;
                Vector3 tangentC = tangents.Length > 0 ? (Vector3)tangents[idxC] : vertexB - vertexA;

                // Nested lerps place the point inside the triangle. Each Random.value call is
                // fresh, so the normal and tangent use different weights than the position.
                Vector3 position = Vector3.Lerp(Vector3.Lerp(vertexA, vertexB, UnityEngine.Random.value), vertexC, UnityEngine.Random.value);
                Vector3 normal = Vector3.Lerp(Vector3.Lerp(normalA, normalB, UnityEngine.Random.value), normalC, UnityEngine.Random.value);
                Vector3 tangent = Vector3.Lerp(Vector3.Lerp(tangentA, tangentB, UnityEngine.Random.value), tangentC, UnityEngine.Random.value);

                int objectIndex = UnityEngine.Random.Range(0, objects.Count);
                var instance = Instantiate(objects[objectIndex]);
                instance.name = "Scatter" + objects[objectIndex].name;

                Vector3 worldPosition = target.transform.TransformPoint(position);
                Vector3 worldNormal = target.transform.TransformDirection(normal);
                Vector3 worldTangent = target.transform.TransformDirection(tangent);
                // The tangent becomes forward and the normal up.
                Quaternion worldRotation = Quaternion.LookRotation(worldTangent, worldNormal);
                Quaternion lerpedRotation = Quaternion.Lerp(instance.transform.rotation, worldRotation, UseNormals);

                instance.transform.rotation = Quaternion.Lerp(lerpedRotation, RandomQuat(), RotRandomness);
                instance.transform.position = worldPosition + (worldNormal * PositionOffset);
                instance.transform.localScale *= 1 + ((UnityEngine.Random.value * 2 - 1) * ScaleRandomness);
                
                instance.transform.parent = parentContainer.transform;
            }

            objects.Clear();

            // The combined result is parented here. Destroy then removes the temporary container
            // and the instances beneath it.
            Transform combinedObj = MeshCombiner.CombineChildren(parentContainer.transform);
            combinedObj.parent = transform;
            combinedObj.name = "CombinedScatter_" + this.name;
            Destroy(parentContainer);
        }

        // random unit quat
        private Quaternion RandomQuat()
        {
            // Two random directions in the unit cube are normalised; the second serves as the up
            // hint for LookRotation.
            Vector3 r0 = new Vector3((UnityEngine.Random.value * 2 - 1),
            (UnityEngine.Random.value * 2 - 1),
            (UnityEngine.Random.value * 2 - 1));

            r0.Normalize();

            Vector3 r1 = new Vector3((UnityEngine.Random.value * 2 - 1),
                (UnityEngine.Random.value * 2 - 1),
                (UnityEngine.Random.value * 2 - 1));
            r1.Normalize();

            return Quaternion.LookRotation(r0, r1);
        }
    }
}
