/*
 * Builds a swept surface by placing copies of a 2D curve along a spline, then optionally closes
 * both ends with flat caps. Modify clears the mesh buffers and writes segs rings of vertices. Each
 * ring is the curve transformed by the spline's local matrix at an evenly spaced distance.
 * Neighbouring rings are joined with two triangles per quad, one grid UV is given per vertex, and
 * Cap is called for each end. Cap uses ToRemoveFrom as a shrinking working outline and repeatedly
 * cuts off corner triangles that hold no other outline point. If Spline or Curve is null, the mesh
 * is left untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathing;
using ViewPort2DNameSpace;

[Serializable]
public class Loft : Modifier {

    public Spline Spline;
    public BezierCurve Curve;
    public int p;
    /// <summary>
    /// Number of rings along the spline; it must be at least 2, because pos divides by segs - 1 and
    /// a value of 1 gives 0/0.
    /// </summary>
    public int segs = 10;

    public bool UseCap = true;
    /// <summary>
    /// Scratch list that Cap clears and refills on every call; it holds the outline corners not yet
    /// cut off.
    /// </summary>
    public List<Vector3> ToRemoveFrom = new List<Vector3>();

    public Loft() {
        Name = "Loft";
        Enable = true;
    }

    public override void Modify(ref ModifiableMesh modifiableMesh) {
        if (Spline == null || Curve == null) return;

        // Buffers are rebuilt from scratch because the index math below assumes ring 0 starts at
        // vertex 0.
        modifiableMesh.ClearBuffers();

        Vector3[] bezVec3ds = Curve.PointsClosed;

        for (int i = 0; i < segs; i++) {
            // pos runs from 0 to 1 inclusive; with segs = 10, i = 9 gives 1, so the last ring sits
            // at the spline's end.
            float pos = (float)i / ((float)segs - 1);

            Matrix4x4 matSpline = Spline.GetMatrixLocal(Spline.TotalLength * pos);

            for (int j = 0; j < bezVec3ds.Length; j++) {


                // Z is dropped so the curve lies in the ring's local XY plane before the spline
                // matrix places it.
                Vector3 tmpVec3 = new Vector3(bezVec3ds[j].x, bezVec3ds[j].y, 0);

                modifiableMesh.VertexBuffer.Add(matSpline.MultiplyPoint3x4(tmpVec3));
            }
        }

        int curveLength = bezVec3ds.Length;

        for (int i = 0; i < segs - 1; i++) {
            for (int j = 0; j < curveLength - 1; j++) {
                // Vertex j of ring i has index i * curveLength + j. With curveLength 8, i = 1 and
                // j = 2, the triangles are 10, 11, 18 and 11, 19, 18.
                int one = ((i + 0) * curveLength + ((j + 0)));
                int two = ((i + 0) * curveLength + ((j + 1)));
                int three = ((i + 1) * curveLength + ((j + 0)));

                int four = ((i + 0) * curveLength + ((j + 1)));
                int five = ((i + 1) * curveLength + ((j + 1)));
                int six = ((i + 1) * curveLength + ((j + 0)));

                modifiableMesh.IndexBuffer.Add(one);
                modifiableMesh.IndexBuffer.Add(two);
                modifiableMesh.IndexBuffer.Add(three);

                modifiableMesh.IndexBuffer.Add(four);
                modifiableMesh.IndexBuffer.Add(five);
                modifiableMesh.IndexBuffer.Add(six);
            }
        }

        // Adds one UV per vertex in the same ring-major order, so UvBuffer stays aligned with
        // VertexBuffer.
        for (int i = 0; i < segs; i++) {
            for (int j = 0; j < curveLength; j++) {

                float pos = (float)i / ((float)segs - 1);

                Vector2 tmpVec2 = new Vector2();
                tmpVec2.x = (float)j / ((float)curveLength - 1);
                tmpVec2.y = pos;
                modifiableMesh.UvBuffer.Add(tmpVec2);
            }
        }

        if (UseCap) {
            // Caps sit at distance 0 and at TotalLength, which are the same positions as the first
            // and last rings.
            Matrix4x4 matrixCapStart = Spline.GetMatrixLocal(0);
            Cap(ref modifiableMesh, matrixCapStart, false);
            Matrix4x4 matrixCapEnd = Spline.GetMatrixLocal(Spline.TotalLength);
            Cap(ref modifiableMesh, matrixCapEnd, true);
        }
    }

    private void Cap(ref ModifiableMesh modifiableMesh, Matrix4x4 matrixCap, bool reverse) {

        ToRemoveFrom.Clear();

        Vector3[] bezVec3ds = Curve.Points;

        // Keeps the full outline for the containment test while ToRemoveFrom shrinks; corners are
        // clipped in the outline's own plane and placed by matrixCap as they are appended.
        List<Vector3> vectors = new List<Vector3>();
        vectors.AddRange(bezVec3ds);

        ToRemoveFrom.AddRange(bezVec3ds);

        if (ToRemoveFrom.Count < 3) return;

        int j = 0;
        int counter = 0;

        // Cap vertices are appended after the existing ones; the final loop indexes them from this
        // count.
        int lastVertexAmount = modifiableMesh.VertexBuffer.Count;

        while (ToRemoveFrom.Count > 3) {
            j++;

            // Stops after 100 passes so an outline that never loses a corner cannot loop forever;
            // the triangles cut so far still get their indices and UVs below.
            if (j > 100) break;

            for (int i = 0; i < ToRemoveFrom.Count; i++) {

                int l = i == 0 ? ToRemoveFrom.Count - 1 : i - 1;
                int r = i == ToRemoveFrom.Count - 1 ? 0 : i + 1;

                Vector3 cur = ToRemoveFrom[i];
                Vector3 left = ToRemoveFrom[l];
                Vector3 right = ToRemoveFrom[r];

                // Vector3.Angle is unsigned, so the sign of the cross product's z decides which
                // side a corner bends to. Only corners with a non-positive cross.z and a nonzero
                // angle are cut.
                float angle = Vector3.Angle(left - cur, right - cur);
                Vector3 cross = Vector3.Cross(left - cur, right - cur);
                if (cross.z > 0)
                    angle = -angle;

                bool isConcave = angle > 0;

                if (!isConcave) continue;

                bool inTriangle = false;

                // A corner is rejected if any other original outline point lies inside its
                // triangle; points exactly equal to one of the three corners are skipped.
                for (int k = 0; k < vectors.Count; k++) {
                    Vector3 p = vectors[k];

                    if (p == cur || p == left || p == right) continue;

                    inTriangle = Math2D.PointTriangleIntersection(p, cur, left, right);
                    if (inTriangle) {
                        inTriangle = true;
                        break;
                    }
                }

                if (inTriangle == false) {
                    // Each cut triangle gets three new unshared vertices; counter tracks how many
                    // were appended.
                    modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(cur));
                    modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(left));
                    modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(right));
                    counter += 3;
                    ToRemoveFrom.RemoveAt(i);
                }
            }
        }

        if (ToRemoveFrom.Count == 3) {
            // The last three corners are appended in reverse order, 2, 1, 0.
            modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(ToRemoveFrom[2]));
            modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(ToRemoveFrom[1]));
            modifiableMesh.VertexBuffer.Add(matrixCap.MultiplyPoint(ToRemoveFrom[0]));
            counter += 3;
            ToRemoveFrom.RemoveAt(0);
            ToRemoveFrom.RemoveAt(0);
            ToRemoveFrom.RemoveAt(0);
        }

        // Indices are sequential, so the cap is a plain triangle list over its own vertices, each
        // with the UV (0.5, 0.5); the end cap reverses each triangle to face the other way.
        for (int i = 0; i < counter; i++) {
            modifiableMesh.IndexBuffer.Add(lastVertexAmount + (reverse ? i - i % 3 + 2 - i % 3 : i));
            modifiableMesh.UvBuffer.Add(new Vector2(.5f, .5f));
        }
    }
}
