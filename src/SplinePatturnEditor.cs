/*
 * Each frame, in edit and play mode, moves child objects that carry a SplineCoordinate onto a grid
 * that follows a spline. After rendering, it draws that grid, the spline's row slices and a
 * highlighted cursor cell with GL. PlaceSplineCoordinates and OnRenderObject build the same local
 * frame: they sample position, orientation and tangent at a row index times GridSizeDepth, then
 * re-orthonormalise the axes around the tangent. OnRenderObject also writes _3dCursor,
 * _3dCursorRotation and CameraPivot, which this class never reads. spline must be assigned and
 * SelectedRows must be non-null before rendering.
 */
using System;
using System.Collections.Generic;
using jalrivex;
using UnityEngine;

[ExecuteInEditMode]
public class SplinePatturnEditor : MonoBehaviour
{
    /// <summary>
    /// Sampled by distance along its length; Start fills it from the same GameObject when it is
    /// left unassigned.
    /// </summary>
    public Pathing.Spline spline;
    /// <summary>
    /// Cursor cell: CursorZ is the row along the spline, CursorX the column across it and CursorY
    /// the level above it, all in whole cells.
    /// </summary>
    public int CursorZ;
    public int CursorX;
    public int CursorY;
    /// <summary>
    /// Static, so every instance shares one material, created lazily by CreateLineMaterial.
    /// </summary>
    public static Material lineMaterial;

    public List<GameObject> Prefabs = new List<GameObject>();

    public float GridSizeWidth = 1f;
    public float GridSizeDepth = 1f;
    public float GridSizeHeight = 1f;

    /// <summary>
    /// Cell counts across and up. PlaceSplineCoordinates uses integer Width/2, so Width 3 shifts
    /// columns 0..2 to offsets -1..1.
    /// </summary>
    public int Width = 3;
    public int Height = 4;

    public Vector3 _3dCursor;
    public Quaternion _3dCursorRotation;

    public Vector3 CameraPivot;

    /// <summary>
    /// Row indices drawn green instead of blue in OnRenderObject.
    /// </summary>
    public List<int> SelectedRows;

    // Use this for initialization
    void Start()
    {
        if (spline == null)
        {
            spline = GetComponent<Pathing.Spline>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        PlaceSplineCoordinates();
    }

    private void PlaceSplineCoordinates(){
        foreach (Transform child in transform)
        {
            SplineCoordinate coordinate = child.GetComponent<SplineCoordinate>();
            if(coordinate == null){
                continue;
            }

            // Distance is a row index, scaled by GridSizeDepth into a length along the spline.
            Vector3 pos = spline.GetPosition(coordinate.Distance * GridSizeDepth);
            Quaternion rot = spline.GetOrientation(coordinate.Distance * GridSizeDepth);
            Vector3 tan = spline.GetTangeant(coordinate.Distance * GridSizeDepth);

            Matrix4x4 m = Matrix4x4.TRS(pos, rot, Vector3.one);

            var mx_col  = new Vector3(m.m00, m.m10, m.m20);
            var my_col  = new Vector3(m.m01, m.m11, m.m21);
            var mz_col  = new Vector3(m.m02, m.m12, m.m22);

            Vector3 x = mx_col.normalized;
            // y is perpendicular to the tangent. The two crosses below rebuild x and z so the
            // three axes are orthonormal, with z along the tangent.
            Vector3 y = Vector3.Cross(tan, mx_col).normalized;
            Vector3 z = tan.normalized;

            x = Vector3.Cross(y, z).normalized;
            z = Vector3.Cross(x, y).normalized;

            // Example: Width 3, Binormal 0, Height 2 and unit cells put the child 2 units along y
            // and 1 unit along -x from the spline point.
            child.transform.position = pos + coordinate.Height * y * GridSizeHeight + (coordinate.Binormal - (Width/2)) * x * GridSizeWidth;
            child.transform.rotation = Quaternion.LookRotation(z, y);
        }
    }

    static void CreateLineMaterial()
    {
        if (lineMaterial != null)
        {
            return;
        }
        Shader shader = Shader.Find("Unlit/OverlayLinesEditor");
        lineMaterial = new Material(shader);
        // Queue 9999 draws after ordinary geometry. HideAndDontSave keeps the material out of the
        // scene and out of saved assets.
        lineMaterial.renderQueue = 9999;
        lineMaterial.hideFlags = HideFlags.HideAndDontSave;
        // Alpha blending with no culling and no depth writes, so overlapping translucent lines
        // stay visible from both sides.
        lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
        lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
        lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
        lineMaterial.SetInt("_ZWrite", 0);
    }

    // Will be called after all regular rendering is done
    public void OnRenderObject()
    {
        CreateLineMaterial();
        // Apply the line material
        lineMaterial.SetPass(0);

        GL.PushMatrix();

        // Every pair of Vertex3 calls up to GL.End forms one line segment.
        GL.Begin(GL.LINES);
        Vector3 origin = spline.GetPosition(CursorZ * GridSizeDepth);

        Quaternion orientation_mx = spline.GetOrientation(CursorZ * GridSizeDepth);

        Matrix4x4 m = Matrix4x4.TRS(origin, orientation_mx, Vector3.one);

        Vector3 tan = spline.GetTangeant(CursorZ * GridSizeDepth);

        var mx_col = new Vector3(m.m00, m.m10, m.m20);
        var my_col = new Vector3(m.m01, m.m11, m.m21);
        var mz_col = new Vector3(m.m02, m.m12, m.m22);

        Vector3 x = mx_col.normalized;
        Vector3 y = Vector3.Cross(tan, mx_col).normalized;
        Vector3 z = tan.normalized;

        x = Vector3.Cross(y, z).normalized;
        z = Vector3.Cross(x, y).normalized;

        // Clears only the depth buffer, so the grid draws over scene geometry. The colour is
        // ignored.
        GL.Clear(true, false, Color.cyan);

        _3dCursorRotation = Quaternion.LookRotation(z, y);

        GL.Color(new Color(1, 1, 0, 0.8f));
        // Height+1 lines across. Each starts half the grid width to the left and ends as far to
        // the right; with Width 3 and unit cells that is -1.5 to +1.5.
        for (int i = 0; i < (Height + 1); i++)
        {
            Vector3 p = origin;
            p += y * i * GridSizeHeight;
            p -= x * Width * GridSizeWidth / 2;
            GL.Vertex3(p.x, p.y, p.z);
            p += x * Width * 2 * GridSizeWidth / 2;
            GL.Vertex3(p.x, p.y, p.z);
        }

        // Width+1 lines up, running from the base to Height cells high.
        for (int i = 0; i < Width + 1; i++)
        {
            Vector3 p = origin - Width * GridSizeWidth * x / 2;
            p += i * x * GridSizeWidth;
            GL.Vertex3(p.x, p.y, p.z);
            p += y * GridSizeHeight * Height;
            GL.Vertex3(p.x, p.y, p.z);
        }

        // One slice per whole GridSizeDepth step: a TotalLength of 10.5 with depth 1 gives rows
        // 0..9. Each slice is one cell wide and centred on the spline.
        for (int i = 0; i < (int)(spline.TotalLength / GridSizeDepth); i++)
        {
            if (SelectedRows.Contains(i))
            {
                GL.Color(new Color(0, 1, 0, 0.8f));
            }
            else
            {
                GL.Color(new Color(0, 0, 1, 0.8f));
            }

            Matrix4x4 slice_mx = spline.GetMatrix(i * GridSizeDepth);
            Vector3 slice_origin = jalrivex.Matrix4x4Extension.TranslationPart(slice_mx);
            slice_origin -= jalrivex.Matrix4x4Extension.X_Part(slice_mx) * GridSizeWidth / 2f;
            GL.Vertex3(slice_origin.x, slice_origin.y, slice_origin.z);
            slice_origin += jalrivex.Matrix4x4Extension.X_Part(slice_mx) * GridSizeWidth * 2f / 2f;
            GL.Vertex3(slice_origin.x, slice_origin.y, slice_origin.z);
        }

        GL.End();

        // A translucent red quad marks the cursor cell.
        GL.Begin(GL.QUADS);
        GL.Color(new Color(1f, 0, 0, 0.25f));

        // Moves to the grid's left edge. CameraPivot keeps that point before the cursor offsets
        // are added.
        origin -= x * Width / 2 * GridSizeWidth;
        CameraPivot = origin;
        origin += x * CursorX * GridSizeWidth;
        origin += y * CursorY * GridSizeHeight;

        // _3dCursor is the centre of the cursor cell.
        _3dCursor = origin + y * GridSizeHeight / 2;
        _3dCursor += x * GridSizeWidth / 2;

        // Corners are emitted in order: bottom-left, top-left, top-right, bottom-right.
        GL.Vertex3(origin.x, origin.y, origin.z);
        origin += y * GridSizeHeight;
        GL.Vertex3(origin.x, origin.y, origin.z);
        origin += x * GridSizeWidth;
        GL.Vertex3(origin.x, origin.y, origin.z);
        origin -= y * GridSizeHeight;
        GL.Vertex3(origin.x, origin.y, origin.z);
        GL.End();
        GL.PopMatrix();
    }

}
