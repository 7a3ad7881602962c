/*
 * Shows the saved full-screen flag on a toggle and, when toggled, passes its state to the
 * resolution dropdown's SetResolutionDropDown, skipping an unlinked dropdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class FullScreenToggle : MonoBehaviour
{
    public ResolutionDropdown resDropdown;
    public Toggle myToggle;

    private void Start()
    {
        myToggle.isOn = Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.FullScreen);
    }

    public void Toggled()
    {
        if (resDropdown != null)
        {
            resDropdown.SetResolutionDropDown(myToggle.isOn);
        }
    }
}
