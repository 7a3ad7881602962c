/*
 * Runs a fade to black: fade in, hold, then fade out. On activation it uses the three lengths set
 * in the inspector, while the custom method accepts any lengths from other callers.
 */
using UnityEngine;

public class TriggerScreenFade : Activatable
{
    public float beginFadeLength;
    public float holdFadeLength;
    public float endFadeLength;

    public void TriggerPredeterminedScreenFade()
    {
        TriggerCustomScreenFade(beginFadeLength, holdFadeLength, endFadeLength);
    }

    public void TriggerCustomScreenFade(float bfl, float hfl, float efl)
    {
        ScreenFade.ForceTransitionFade(bfl, hfl, efl, Color.black);
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        TriggerPredeterminedScreenFade();
    }
}
