/*
 * Fills a dropdown with 30, 60 and uncapped frame-rate choices, preselects the one matching the
 * saved MaxFPS setting, and maps the chosen index back to a frame rate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSDropdown : DropdownOperator
{
    void Start()
    {
        // Index 2, the uncapped entry, stays the default for any saved value other than 60 or 30,
        // such as -1.
        int defIndex = 2;

        myOptions = new List<Dropdown.OptionData>();
        myOptions.Add(new Dropdown.OptionData("30 fps"));
        myOptions.Add(new Dropdown.OptionData("60 fps"));
        myOptions.Add(new Dropdown.OptionData("Max fps"));
        int optionMaxFPS = Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.MaxFPS);
        Resolution currentResolution = Screen.currentResolution;
        if (optionMaxFPS == 60)
        {
            defIndex = 1;
        }
        else if (optionMaxFPS == 30)
        {
            defIndex = 0;
        }
        dropdownMenu.ClearOptions();
        dropdownMenu.AddOptions(myOptions);
        dropdownMenu.value = defIndex;
    }

    public int SelectedFPS()
    {
        // Index 2, or any index other than 0 and 1, returns -1 for no cap.
        int fps = -1;
        if (dropdownMenu.value == 0)
        {
            fps = 30;
        }
        else if (dropdownMenu.value == 1)
        {
            fps = 60;
        }
        return fps;
    }
}
