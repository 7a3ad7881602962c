/*
 * Emits a noise at its own position through NoiseManager when makeNoise is set or activationKey is
 * pressed. It also scales an optional range marker to match volume.
 */
using UnityEngine;

public class NoiseMaker : MonoBehaviour
{
    public int volume;

    public NoiseManager.NoiseType noiseType;

    public bool makeNoise;
    public KeyCode activationKey;
    public Transform rangeIndicator;
    int oldVolume;

    // Update is called once per frame
    void Update()
    {
        if (makeNoise || Input.GetKeyDown(activationKey))
        {
            MakeNoise();
            // Cleared after use, so setting the flag fires exactly one noise.
            makeNoise = false;
        }

        if (oldVolume != volume && rangeIndicator != null)
        {
            // Resized only when volume changes, at twice the volume; for example, volume 5 gives a
            // uniform scale of 10. oldVolume starts at 0, so a volume of 0 never resizes the
            // marker.
            float newScale = volume * 2;
            rangeIndicator.localScale = new Vector3(newScale, newScale, newScale);
            oldVolume = volume;
        }
    }

    public void MakeNoise()
    {
        NoiseManager.instance.MakeNoiseAt(transform.position, volume, noiseType);
    }
}
