/*
 * Applies stored fog settings to RenderSettings when activated, either at once or by blending from
 * the current fog over timeToChange seconds. Context-menu helpers copy the scene's fog into the
 * fields, or apply the fields instantly in the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FogSettingsActivatable : Activatable
{
    /// <summary>
    /// Static, so one blend runs at a time across every instance. A new blend stops the old one on
    /// the object that started it, because a coroutine has to be stopped on its owner.
    /// </summary>
    private static Coroutine activationCoroutine;
    private static MonoBehaviour activationOwner;

    [SerializeField]
    private Color fogColor;
    [SerializeField]
    private FogMode fogMode;
    [SerializeField]
    private float fogStartDistance;
    [SerializeField]
    private float fogEndDistance;
    [SerializeField]
    private float fogDensity;
    [SerializeField]
    private bool changeOverTime;
    [SerializeField]
    private float timeToChange;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (!changeOverTime)
        {
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.fogDensity = fogDensity;
        }
        else
        {
            if (activationCoroutine != null)
            {
                if (activationOwner != null)
                    activationOwner.StopCoroutine(activationCoroutine);
                activationCoroutine = null;
            }

            activationOwner = this;
            activationCoroutine = StartCoroutine(ActivateOverTime());
        }
    }

    [ContextMenu("Set Instantly")]
    private void SetRenderSettingsInstantly()
    {
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;
        RenderSettings.fogDensity = fogDensity;
    }

    private IEnumerator ActivateOverTime()
    {
        Color currentFogColor = RenderSettings.fogColor;
        float currentFogStartDistance = RenderSettings.fogStartDistance;
        float currentFogEndDistance = RenderSettings.fogEndDistance;
        float currentFogDensity = RenderSettings.fogDensity;

        float timeRemaining = timeToChange;
        // Fog mode is an enum and cannot be blended, so it switches at the start.
        RenderSettings.fogMode = fogMode;

        while (timeRemaining > 0)
        {
            // lerpFactor climbs toward 1; e.g. timeToChange 2 with 0.5 s frames gives 0.25, 0.5,
            // 0.75, 1. Color.Lerp and Mathf.Lerp clamp an overshoot on the last step, so the
            // values end exactly on the targets.
            timeRemaining -= Time.deltaTime;
            float lerpFactor = 1 - (timeRemaining/ timeToChange);

            RenderSettings.fogColor = Color.Lerp(currentFogColor, fogColor, lerpFactor);
            RenderSettings.fogStartDistance = Mathf.Lerp(currentFogStartDistance, fogStartDistance, lerpFactor);
            RenderSettings.fogEndDistance = Mathf.Lerp(currentFogEndDistance, fogEndDistance, lerpFactor);
            RenderSettings.fogDensity = Mathf.Lerp(currentFogDensity, fogDensity, lerpFactor);
            yield return null;
        }
        activationCoroutine = null;
    }

    [ContextMenu("Get Current Fog Settings")]
    public void GetCurrentSettings()
    {
        fogColor = RenderSettings.fogColor;
        fogMode = RenderSettings.fogMode;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;
        fogDensity = RenderSettings.fogDensity;
    }
}
