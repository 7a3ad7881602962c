/*
 * Binds a toggle to whichever setting saveToggle names: on each enable it shows the stored flag,
 * and ChangeToggleSetting stores 1 for on and 0 for off.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLoadToggle : MonoBehaviour
{

    public SettingsManager.SettingType saveToggle;
    public Toggle myToggle;

    private void OnEnable()
    {
        myToggle.isOn = Singleton<SettingsManager>.instance.GetSettingAsBool(saveToggle);
    }

    public void ChangeToggleSetting()
    {
        int newSetting = 0;
        if (myToggle.isOn)
        {
            newSetting = 1;
        }
        Singleton<SettingsManager>.instance.ChangeSetting(saveToggle, newSetting);
    }
}
