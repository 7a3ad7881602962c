/*
 * Each use advances to the next entry of scales, wrapping back to zero, and applies it as the
 * target's local scale. When a toggle object exists at the new index, it is switched on and the
 * previous one off. A clip at that index, if present, plays once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScaleObject : PlayerAbility
{
	public GameObject gameObjectToScale;
	public List<GameObject> gameObjectsToToggle;
	public int currentScaleIndex;
	public List<Vector3> scales;
	public AudioSource soundSource;
	public List<AudioClip> sounds;

	protected override void UseAbility()
	{
		if (gameObjectToScale != null && scales != null && scales.Count > 0)
		{
			currentScaleIndex = (currentScaleIndex + 1) % scales.Count;
			gameObjectToScale.transform.localScale = scales[currentScaleIndex];

			if (gameObjectsToToggle != null && gameObjectsToToggle.Count > currentScaleIndex && gameObjectsToToggle[currentScaleIndex] != null)
			{
				gameObjectsToToggle[currentScaleIndex].SetActive(true);
				// Wraps to the previous index: with three toggles and a new index of 0, this
				// disables index 2.
				gameObjectsToToggle[(currentScaleIndex - 1 + gameObjectsToToggle.Count) % gameObjectsToToggle.Count].SetActive(false);
			}
			
			if (soundSource != null && sounds != null && sounds.Count > currentScaleIndex && sounds[currentScaleIndex] != null)
			{
				soundSource.PlayOneShot(sounds[currentScaleIndex]);
			}
		}
	}
}
