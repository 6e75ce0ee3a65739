/*
 * Holds a mesh as editable lists of vertices, normals, colors, UVs and triangle indices, filled
 * from Unity meshes by AquireMesh and rebuilt into a new Mesh by ToMesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModifiableMesh
{
	public List<Vector3> VertexBuffer = new List<Vector3>();
	public List<Vector3> NormalBuffer = new List<Vector3>();
	public List<Color> ColorBuffer = new List<Color>();
	public List<int> IndexBuffer = new List<int>();
	public List<Vector2> UvBuffer = new List<Vector2>();
	
	public void AquireMesh(Mesh mesh,bool clearBuffers = true)
	{
		// Passing false appends to what is already held, merging several meshes into one set of
		// buffers.
		if(clearBuffers) 
		{
			VertexBuffer.Clear();
			IndexBuffer.Clear();
			UvBuffer.Clear();
			NormalBuffer.Clear();
			ColorBuffer.Clear();
		}
		
		// Indices are offset by the vertex count already present, so after a 4-vertex mesh, index
		// 0 of the next mesh becomes 4.
		int vertexOffset = VertexBuffer.Count;
		VertexBuffer.AddRange(mesh.vertices);
		foreach (int index in mesh.triangles)
			IndexBuffer.Add(index + vertexOffset);
		ColorBuffer.AddRange(mesh.colors);
		NormalBuffer.AddRange(mesh.normals);
		UvBuffer.AddRange(mesh.uv);
	}
	
	public void ClearBuffers()
	{
		VertexBuffer.Clear();
		IndexBuffer.Clear();
		UvBuffer.Clear();
		NormalBuffer.Clear();
		ColorBuffer.Clear();
	}
	
	public Mesh ToMesh()
	{
		return new Mesh() 
		{ 
			vertices = VertexBuffer.ToArray(), 
			triangles = IndexBuffer.ToArray(), 
			normals = NormalBuffer.ToArray(),
			colors = ColorBuffer.ToArray(),
			uv = UvBuffer.ToArray() };
	}
}
