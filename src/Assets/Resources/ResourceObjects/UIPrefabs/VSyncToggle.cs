using UnityEngine;
using UnityEngine.UI;

// The graphics panel's v-sync toggle: shows the saved setting (GraphicsPanel applies it).
public class VSyncToggle : MonoBehaviour
{
    public Toggle myToggle;

    private void Start()
    {
        myToggle.isOn = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.VerticleSync);
    }
}
