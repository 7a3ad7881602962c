/*
 * Indicator that flashes its mesh to detectedColor for a quarter second whenever NoiseManager
 * reports any noise, then restores the colour read at Start.
 */
using UnityEngine;

public class NoiseDetector : MonoBehaviour
{

    public MeshRenderer myMeshRenderer;
    public Color detectedColor;
    Color normalColor;

    void OnEnable()
    {
        NoiseManager.noiseMadeAt += NoiseManager_noiseMadeAt;
    }
    void OnDisable()
    {
        NoiseManager.noiseMadeAt -= NoiseManager_noiseMadeAt;
    }

    /// <summary>
    /// Position, volume and type are ignored, so every noise triggers the flash. Each noise
    /// schedules its own restore, 0.25 s after it occurs.
    /// </summary>
    void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        if (myMeshRenderer != null)
        {
            myMeshRenderer.material.color = detectedColor;
            Invoke("ReturnToNormal", 0.25f);
        }
    }

    // Use this for initialization
    void Start()
    {
        if (myMeshRenderer == null)
        {
            // Falls back to a renderer on the same object. Using material gives this object its
            // own material instance, so only this detector's colour changes.
            myMeshRenderer = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        }

        if (myMeshRenderer != null)
        {
            normalColor = myMeshRenderer.material.color;
        }
    }

    void ReturnToNormal()
    {
        if (myMeshRenderer != null)
        {
            myMeshRenderer.material.color = normalColor;
        }
    }
}
