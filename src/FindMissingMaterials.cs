/*
 * From the context menu, refills renderers with every loaded Renderer that has an empty material
 * slot. Multi-slot particle system renderers are included only when includeParticleSystems is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class FindMissingMaterials : MonoBehaviour
{
	public bool includeParticleSystems = false;
	public List<Renderer> renderers;

	[ContextMenu("Search Through Renderers")]
	public void GetRenderers()
	{
		if (renderers != null)
		{
			renderers.Clear();
		}
		renderers = new List<Renderer>();
		var props = FindObjectsOfType<Renderer>().ToList();
		for (int i = 0; i < props.Count; i++)
		{
			// With zero or one slot only sharedMaterial is checked, so particle renderers with a
			// single empty slot are listed whatever includeParticleSystems says.
			if (props[i].sharedMaterials.Length <= 1)
			{
				if (props[i].sharedMaterial == null)
				{
					renderers.Add(props[i]);
				}
			}
			else if (props[i].GetType() != typeof(ParticleSystemRenderer) || includeParticleSystems)
			{
				for (int j = 0; j < props[i].sharedMaterials.Length; j++)
				{
					if (props[i].sharedMaterials[j] == null)
					{
						renderers.Add(props[i]);
						break;
					}
				}
			}
		}
	}
}
