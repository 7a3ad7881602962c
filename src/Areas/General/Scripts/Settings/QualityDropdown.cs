/*
 * Fills a dropdown with Unity's quality level names and selects the saved quality level a frame
 * after the object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QualityDropdown : DropdownOperator
{
    public List<Dropdown.OptionData> myQualityOptions = null;

    private void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Waits one frame, so the dropdown is rebuilt after OnEnable has returned.
        yield return null;

        string[] names = QualitySettings.names;

        int value = Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.QualitySetting);
        //set the value to match the dropdown. In case the settings do not exist yet
        if (value == -1)
        {
            value = dropdownMenu.value;
        }

        if (myOptions != null)
        {
            myOptions.Clear();
        }

        myOptions = new List<Dropdown.OptionData>();

        Dropdown.OptionData newOption = null;

        for (int i = 0; i < names.Length; i++)
        {
            newOption = new Dropdown.OptionData(names[i]);
            myOptions.Add(newOption);
        }

        dropdownMenu.ClearOptions();

        dropdownMenu.AddOptions(myOptions);

        //Proceed the value if we have any established
        if (value >= 0 && value < names.Length)
        {
            dropdownMenu.value = value;
        }
        else
        {
            // A saved value out of range falls back to the last entry; with six names and a value
            // of 9 the dropdown shows index 5.
            dropdownMenu.value = (names.Length - 1);
        }
    }
}
