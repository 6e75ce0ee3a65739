/*
 * Merges the mesh renderers under a transform into one mesh per material, placed beneath a fresh
 * "CombinerRoot" child. Each CombineChildren overload destroys any earlier root, recreates it with
 * an identity local transform, then gathers the mesh filters for each material and passes groups
 * of two or more to Combine. Combine bakes the source meshes into the root's space, disables the
 * source renderers and adds a child that carries the merged mesh and the material. The
 * one-argument overload builds the material list from the hierarchy itself and returns the new
 * root.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MeshCombiner
{
	public static void CombineChildren(Transform target, Material[] materials)
	{
		// The previous root is removed first so that repeated calls replace the combined objects
		// instead of stacking extra copies under the target.
		Transform combinerTransform = target.FindChild("CombinerRoot");
		if(combinerTransform)
			GameObject.DestroyImmediate(combinerTransform.gameObject);
		
		// Create root transform
		Transform combinerRoot = new GameObject("CombinerRoot").transform;
		combinerRoot.parent = target;
		// With an identity local transform, root space equals target space, which Combine relies
		// on when it maps the source meshes.
		combinerRoot.localPosition = Vector3.zero;
		combinerRoot.localRotation = Quaternion.identity;
		combinerRoot.localScale = Vector3.one;
		
		for(int i=0;i<materials.Length;i++)
		{
			// Find all mesh renderes with given material;
			List<MeshFilter> meshFilters = FindMeshRendererWithMaterial(target,materials[i]);
			// A material used by a single renderer is skipped, so that renderer stays enabled and
			// unchanged.
			if(meshFilters.Count > 1)
				Combine(combinerRoot,meshFilters,materials[i]);
		}
	}
	
	public static Transform CombineChildren(Transform target)
	{
		Material[] materials = FindAllMaterialsInTransform(target);
		
		Transform combinerTransform = target.FindChild("CombinerRoot");
		if(combinerTransform)
			GameObject.DestroyImmediate(combinerTransform.gameObject);
		
		// Create root transform
		Transform combinerRoot = new GameObject("CombinerRoot").transform;
		combinerRoot.parent = target;
		combinerRoot.localPosition = Vector3.zero;
		combinerRoot.localRotation = Quaternion.identity;
		combinerRoot.localScale = Vector3.one;
		
		for(int i=0;i<materials.Length;i++)
		{
			// Find all mesh renderes with given material;
			List<MeshFilter> meshFilters = FindMeshRendererWithMaterial(target,materials[i]);
			if(meshFilters.Count > 1)
				Combine(combinerRoot,meshFilters,materials[i]);
		}

		return combinerRoot;
	}
	
	static Material[] FindAllMaterialsInTransform(Transform target)
	{
		List<Material> materials = new List<Material>();
		MeshRenderer[] renderers = target.GetComponentsInChildren<MeshRenderer>();
		
		for(int i=0;i<renderers.Length;i++)
		{
			foreach(Material mat in renderers[i].sharedMaterials)
			{
				// Null material slots are skipped, and the Contains check keeps each material
				// once, in the order it is first found.
				if(mat == null) continue;
				// If we are allready adding it; skip it ... !
				if(materials.Contains(mat)) continue;
				materials.Add(mat);
			}
		}
		
		return materials.ToArray();
	}
	
	static List<MeshFilter> FindMeshRendererWithMaterial(Transform parent,Material mat)
	{
		MeshRenderer[] renderers = parent.GetComponentsInChildren<MeshRenderer>();
		
		List<MeshFilter> list = new List<MeshFilter>();
		for(int i=0;i<renderers.Length;i++)
		{
			// Matching is by reference and only against sharedMaterial, the renderer's first
			// material slot.
			if(renderers[i].sharedMaterial == mat)
				list.Add(renderers[i].GetComponent<MeshFilter>());
		}
		
		return list;
	}
	
	static void Combine(Transform parent,List<MeshFilter> listmesh,Material mat)
	{
		Mesh mesh = new Mesh();
		mesh.name = mat.name+"_MeshCombined";
		
		/// Setup Combine Instances
		CombineInstance[] combines = new CombineInstance[listmesh.Count];
		for(int i=0;i<listmesh.Count;i++)
		{
			CombineInstance ci = new CombineInstance();
			ci.mesh = listmesh[i].sharedMesh;
			// The source's local-to-world matrix is followed by the inverse of the root's, which
			// maps its vertices into root space, so the merged mesh appears where the originals
			// were drawn.
			ci.transform = parent.localToWorldMatrix.inverse * listmesh[i].transform.localToWorldMatrix;
			combines[i] = ci;

			// Disable mesh renderers.
			listmesh[i].GetComponent<MeshRenderer>().enabled = false;
		}
		
		// Combine meshes
		mesh.CombineMeshes(combines);
		
		// Setup mesh object
		GameObject go = new GameObject();
		go.name = "Combined_"+mat.name;
		go.transform.parent = parent;
		// The identity placement makes the combined object's local space equal root space,
		// matching the coordinates baked in above.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		MeshFilter mf = go.AddComponent<MeshFilter>();
		MeshRenderer mr = go.AddComponent<MeshRenderer>();
		
		mf.sharedMesh = mesh;
		mr.sharedMaterial = mat;
	}
}
