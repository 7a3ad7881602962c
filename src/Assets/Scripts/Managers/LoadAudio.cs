/*
 * Inspector references to three loading audio sources; it has no behaviour.
 */
using UnityEngine;

public class LoadAudio : MonoBehaviour {
	public AudioSource hilltopLoadingAudio;

	public AudioSource catacombsLoadingAudio;

	public AudioSource lilygroveLoadingAudio;
}
