/*
 * Plays the source three seconds after Start. SwapAudio fades the volume down to zero, puts the
 * new clip in place with looping off, then fades back up to one. The swapping flag makes further
 * swap requests do nothing until both fades finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwapAudioFile : MonoBehaviour
{
	public AudioSource mySource;
	public AudioClip newFileToPlay;
	public float fadeTime;
	public bool swapping;

	private void Start()
	{
		StartCoroutine("StartAudio");
	}

	private void Update()
	{
	}

	public void SwapAudio()
	{
		if(!swapping)
		{
			StartCoroutine("SwapAudioFiles");
		}
	}

	private IEnumerator StartAudio()
	{
		yield return new WaitForSeconds(3);

		mySource.Play();
	}

	private IEnumerator SwapAudioFiles()
	{
		swapping = true;

		float currentTime = 0;

		// Volume changes in 0.1-second steps, so a fadeTime of 1 takes roughly ten steps. A
		// fadeTime of 0 skips the loop.
		while(currentTime < fadeTime)
		{
			currentTime += 0.1f;

			mySource.volume = (fadeTime - currentTime) / fadeTime;

			yield return new WaitForSeconds(0.1f);
		}

		mySource.volume = 0;

		mySource.Stop();
		mySource.clip = newFileToPlay;
		mySource.loop = false;
		mySource.Play();

		currentTime = 0;

		while(currentTime < fadeTime)
		{
			currentTime += 0.1f;

			mySource.volume = currentTime / fadeTime;

			yield return new WaitForSeconds(0.1f);
		}

		mySource.volume = 1;

		yield return new WaitForEndOfFrame();

		swapping = false;
	}
}
