/*
 * Steps a Unity Dropdown one option per push of a horizontal axis while it is marked selected,
 * wrapping at both ends; subclasses may override the stepping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DropdownOperator : MonoBehaviour
{
    public Dropdown dropdownMenu;
    public List<Dropdown.OptionData> myOptions;

    bool selected;
    bool gotInput;

    protected void Update()
    {
        if (selected)
        {
            float inputAmt = Singleton<KeybindsManager>.instance.GetAxisValue("MoveHorizontal");
            // Dead zone of 0.2 with a latch: holding 0.5 steps once, and the axis must fall back
            // within 0.2, say to 0.1, before another step can happen.
            if (Mathf.Abs(inputAmt) > 0.2f)
            {
                if (!gotInput)
                {
                    gotInput = true;
                    if (inputAmt > 0f)
                    {
                        SelectNextOption();
                    }
                    else
                    {
                        SelectPreviousOption();
                    }
                }
            }
            else
            {
                if (gotInput)
                {
                    gotInput = false;
                }
            }
        }
    }

    public virtual void SelectNextOption()
    {
        // Repeat wraps both ways: with three options, 2 + 1 gives 0 here and 0 - 1 gives 2 in the
        // previous-option method.
        dropdownMenu.value = (int)Mathf.Repeat(dropdownMenu.value + 1, dropdownMenu.options.Count);
        dropdownMenu.RefreshShownValue();
    }

    public virtual void SelectPreviousOption()
    {
        dropdownMenu.value = (int)Mathf.Repeat(dropdownMenu.value - 1, dropdownMenu.options.Count);
        dropdownMenu.RefreshShownValue();
    }

    public void Selected()
    {
        selected = true;
    }

    public void Deselected()
    {
        selected = false;
    }
}
