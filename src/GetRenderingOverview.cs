/*
 * Ticking getData rebuilds two Inspector lists on the next Update, in edit or play mode, and then
 * clears the flag. One holds every MeshFilter with its mesh, labelled with the vertex count and
 * name and sorted by vertex count, highest first. The other holds every Renderer with its shared
 * materials.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class GetRenderingOverview : MonoBehaviour
{
	public bool getData;

	public List<MeshFilterData> meshFilters;
	public List<RendererData> renderers;

	private void Update()
	{
		if(getData)
		{
			meshFilters = new List<MeshFilterData>();
			renderers = new List<RendererData>();

			MeshFilter[] meshFilterObjects = FindObjectsOfType<MeshFilter>();
			MeshFilterData meshFilterData;
			bool error = false;
			for (int i = 0; i < meshFilterObjects.Length; i++)
			{
				meshFilterData = new MeshFilterData();
				meshFilterData.filter = meshFilterObjects[i];
				meshFilterData.mesh = meshFilterObjects[i].sharedMesh;
				// A 1200-vertex mesh on "Rock" is labelled "1200 - Rock"; a missing mesh is
				// labelled as missing and logged as an error.
				if(meshFilterData.mesh != null)
					meshFilterData.name = meshFilterData.mesh.vertexCount + " - " + meshFilterObjects[i].name;
				else
				{
					meshFilterData.name = "SharedMesh missing - " + meshFilterObjects[i].name;
					Debug.LogError("SharedMesh missing on " + meshFilterObjects[i].name, meshFilterObjects[i]);
					error = true;
				}
				meshFilters.Add(meshFilterData);
			}
			// The sort reads mesh.vertexCount, so it is skipped when any mesh is missing and the
			// list stays in the order found.
			if(!error)
			{
				meshFilters = meshFilters.OrderByDescending(o => o.mesh.vertexCount).ToList();
			}

			Renderer[] rendererObjects = FindObjectsOfType<Renderer>();
			RendererData rendererData;
			Material[] materials;
			for(int i = 0; i < rendererObjects.Length; i++)
			{
				rendererData = new RendererData();
				rendererData.renderer = rendererObjects[i];
				rendererData.materials = new List<Material>();
				if(rendererData.renderer != null)
				{
					// Copies every slot, null ones included, so empty slots show in the list.
					materials = rendererData.renderer.sharedMaterials;
					if (materials != null)
					{
						for (int j = 0; j < materials.Length; j++)
						{
							rendererData.materials.Add(materials[j]);
						}
					}
				}
				rendererData.name = rendererObjects[i].name;
				renderers.Add(rendererData);
			}

			getData = false;
		}
	}

	/// <summary>
	/// name is hidden, but as the first string field Unity uses it as the element's label in the
	/// list.
	/// </summary>
	[System.Serializable]
	public class MeshFilterData
	{
		[HideInInspector]
		public string name;
		public MeshFilter filter;
		public Mesh mesh;
	}

	[System.Serializable]
	public class RendererData
	{
		public string name;
		public Renderer renderer;
		public List<Material> materials;
	}
}
