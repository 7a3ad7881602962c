/*
 * Each frame, sets the light's intensity between its starting value minus flickerIntensity and its
 * starting value, picked by Perlin noise. A base of 2, flicker of 0.5 and noise of 0.5 gives 1.75.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {
    public bool flicker = true;
    public float flickerIntensity = 0.5f;
    private float baseIntensity;
    private Light lightComp;

    void Awake() {
        lightComp = gameObject.GetComponent<Light>();
        baseIntensity = lightComp.intensity;
    }

    void Update() {
        if (flicker) {
            float noise = Mathf.PerlinNoise(Random.Range(0f, 1000f), Time.time);
            lightComp.intensity = Mathf.Lerp(baseIntensity - flickerIntensity, baseIntensity, noise);
        }
    }
}
