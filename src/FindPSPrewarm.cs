/*
 * Ticking findPrewarm counts the loaded ParticleSystems with prewarm on and off once, logs each
 * prewarmed one and both totals, and then clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class FindPSPrewarm : MonoBehaviour
{
	public bool findPrewarm;

	private int prewarmed;
	private int notPrewarmed;

	private void Update()
	{
		if (findPrewarm)
		{
			prewarmed = 0;
			notPrewarmed = 0;
			List<ParticleSystem> particleSystems = new List<ParticleSystem>();
			particleSystems = FindObjectsOfType<ParticleSystem>().ToList();
			for(int i = 0; i < particleSystems.Count; i++)
			{
				if(particleSystems[i].main.prewarm)
				{
					// The system is passed as the log context, so clicking the message selects it.
					Debug.Log(particleSystems[i], particleSystems[i]);
					prewarmed++;
				}
				else
				{
					notPrewarmed++;
				}
			}
			Debug.Log("Prewarmed: " + prewarmed);
			Debug.Log("Not prewarmed: " + notPrewarmed);
			findPrewarm = false;
		}
	}
}
