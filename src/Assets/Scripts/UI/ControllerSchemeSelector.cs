/*
 * A selectable control that cycles through controller scheme displays with left and right moves,
 * shows only the current one, labels it with the display object's name and stores its index as the
 * ControllerScheme setting on every change, including on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;

public class ControllerSchemeSelector : Selectable, IMoveHandler
{
    int currentScheme;
    public TMP_Text schemeNameLabel;
    public List<GameObject> schemeDisplays;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Without an initialised settings manager the previous index is kept; the stored index
        // must be a valid position in schemeDisplays.
        if (Singleton<SettingsManager>.instance_Initialised)
        {
            currentScheme = Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.ControllerScheme);
        }

        UpdateScheme();
    }

    public void SelectNextControllerScheme()
    {
        // Needs at least one display, since the modulo divides by the count; with three, 2 wraps
        // to 0.
        currentScheme = (currentScheme + 1) % schemeDisplays.Count;

        UpdateScheme();
    }

    public void SelectPrevControllerScheme()
    {
        currentScheme = currentScheme - 1;
        if (currentScheme < 0)
        {
            currentScheme = schemeDisplays.Count - 1;
        }

        UpdateScheme();
    }

    void UpdateScheme()
    {
        for (int i = 0; i < schemeDisplays.Count; i++)
        {
            schemeDisplays[i].SetActive(i == currentScheme);
        }

        schemeNameLabel?.SetText(schemeDisplays[currentScheme].name);

        Singleton<SettingsManager>.instance.ChangeSetting(SettingsManager.SettingType.ControllerScheme, currentScheme);
    }

    public override void OnMove(AxisEventData eventData)
    {
        Debug.Log("OnMove: " + eventData);
        if (eventData.moveDir == MoveDirection.Left)
        {
            SelectPrevControllerScheme();
        }
        if (eventData.moveDir == MoveDirection.Right)
        {
            SelectNextControllerScheme();
        }
    }
}
