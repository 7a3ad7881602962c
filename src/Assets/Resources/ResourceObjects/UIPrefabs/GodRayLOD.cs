/*
 * Each time the object is enabled, shows or hides its mesh renderer per the god-ray setting, so
 * later changes apply at the next enable; with no renderer nothing changes.
 */
using UnityEngine;

public class GodRayLOD : MonoBehaviour
{
    public MeshRenderer myRenderer;

    private void OnEnable()
    {
        if (myRenderer != null)
        {
            if (Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.GodRaysEnabled))
            {
                myRenderer.enabled = true;
            }
            else
            {
                myRenderer.enabled = false;
            }
        }
    }

    private void Update()
    {

    }
}
