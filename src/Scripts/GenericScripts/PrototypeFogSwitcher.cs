/*
 * Steps a fog mode each time it is activated. Each FogType is mapped to the post-process layer's
 * fog flags and to the global RenderSettings.fog switch. IncrementFogType advances the enum and
 * wraps around, then UpdateFogType applies the result.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;

public class PrototypeFogSwitcher : Activatable
{
    public PostProcessLayer myPPL;
    public enum FogType
    {
        None,
        SkyboxFreePP,
        StandardPP,
    }
    /// <summary>
    /// This is the highest FogType value, StandardPP (2), so the cycle runs None, SkyboxFreePP,
    /// StandardPP, then back to None.
    /// </summary>
    private int max = 2;

    public FogType currentFogType = FogType.None;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        IncrementFogType();
    }

    [ContextMenu("Cycle Fog Type")]
    public void IncrementFogType()
    {
        if (currentFogType < (FogType)max)
        {
            currentFogType += 1;
        }
        else
        {
            currentFogType = FogType.None;
        }
        UpdateFogType();
    }
    [ContextMenu("Set to Current Fog Type")]
    public void UpdateFogType()
    {
        switch(currentFogType)
        {
            case FogType.None:
                SetFogType(false, false);
                break;
            case FogType.StandardPP:
                SetFogType(true, false);
                break;
            case FogType.SkyboxFreePP:
                SetFogType(true, true);
                break;
        }
    }

    private void SetFogType(bool useStandardFog, bool excludeSkybox)
    {
        if (myPPL != null)
        {
            myPPL.fog.enabled = useStandardFog;
            myPPL.fog.excludeSkybox = excludeSkybox;
        }
        // Global fog follows the same flag even when no PostProcessLayer is assigned.
        RenderSettings.fog = useStandardFog;
    }
    
}
