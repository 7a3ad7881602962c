/*
 * Fills a resolution dropdown with two option sets built from Screen.resolutions. The full-screen
 * set holds every distinct width and height. The windowed set holds only sizes strictly smaller
 * than display 0's rendering size. Initialize runs one frame after each enable and rebuilds both
 * sets. It also records where the saved resolution setting sits in each set, then calls
 * SetResolutionDropDown with the saved full-screen flag. SetResolutionDropDown can be called again
 * later to swap the dropdown between the two sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResolutionDropdown : DropdownOperator
{
    /// <summary>
    /// Labels for the windowed set, added in the same order as myWindowedResolutions, so an index
    /// in one matches the other.
    /// </summary>
    public List<Dropdown.OptionData> myWindowOptions;
    public List<ResolutionInfo> myResolutions;
    public List<ResolutionInfo> myWindowedResolutions;
    /// <summary>
    /// Position of the saved resolution in myOptions and myWindowOptions, or -1 when it is not in
    /// that set.
    /// </summary>
    public int fullScreenInitialSelected, windowInitialSelected;

    private void OnEnable()
    {
        // Started on every enable, so the lists are rebuilt each time this object is enabled.
        StartCoroutine(Initialize());
    }

    private System.Collections.IEnumerator Initialize()
    {
        // Delays the rest of the work by one frame after enabling.
        yield return null;

        Resolution[] resolutions = Screen.resolutions;

        if(myResolutions != null)
        {
            myResolutions.Clear();
        }

        myResolutions = new List<ResolutionInfo>();

        if(myWindowedResolutions != null)
        {
            myWindowedResolutions.Clear();
        }

        myWindowedResolutions = new List<ResolutionInfo>();

        // Reset on each run so an index from an earlier run is not kept when the saved size is no
        // longer listed.
        fullScreenInitialSelected = -1;
        windowInitialSelected = -1;

        //get settings resolution
        int width = Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.DisplayResolutionHorizontal);
        int height = Singleton<SettingsManager>.instance.GetSetting(SettingsManager.SettingType.DisplayResolutionVerticle);

        if (myOptions != null)
        {
            myOptions.Clear();
        }
        myOptions = new List<Dropdown.OptionData>();

        if (myWindowOptions != null)
        {
            myWindowOptions.Clear();
        }

        myWindowOptions = new List<Dropdown.OptionData>();

        for (int i = 0; i < resolutions.Length; i++)
        {
            ResolutionInfo res = new ResolutionInfo();
            res.width = resolutions[i].width;
            res.height = resolutions[i].height;

            // Screen.resolutions can list one size more than once, for example at different
            // refresh rates, so entries are kept unique by width and height alone.
            if (!ResolutionExists(res))
            {
                myResolutions.Add(res);
            } 

            // Both sides must be strictly smaller: on a 1920x1080 display, 1920x1080 is left out
            // and 1600x900 is kept.
            if(Display.displays[0].renderingHeight > res.height && Display.displays[0].renderingWidth > res.width)
            {
                if (!WindowedResolutionExists(res))
                {
                    myWindowedResolutions.Add(res);
                }
            }
        }

        Dropdown.OptionData windowOption;

        foreach (var item in myResolutions)
        {  
            windowOption = new Dropdown.OptionData(ResToString(item));
            myOptions.Add(windowOption);

            // Count - 1 is the index of the option just added, which is its position in the
            // dropdown.
            if(width == item.width && height == item.height)
            {
                fullScreenInitialSelected = myOptions.Count - 1;
            }
        }

        foreach (var item in myWindowedResolutions)
        {
            windowOption = new Dropdown.OptionData(ResToString(item));
            myWindowOptions.Add(windowOption);

            if (width == item.width && height == item.height)
            {
                windowInitialSelected = myWindowOptions.Count - 1;
            }
        }

        SetResolutionDropDown(Singleton<SettingsManager>.instance.GetSettingAsBool(SettingsManager.SettingType.FullScreen));
    }

    private bool ResolutionExists(ResolutionInfo checkRes)
    {
        return ResolutionExists(checkRes.width, checkRes.height);
    }

    private bool ResolutionExists(int width, int height)
    {
        bool result = false;

        // Scans the whole list with no early exit; true if any entry has the same size.
        foreach (var item in myResolutions)
        {
            if(item.width == width && item.height == height)
            {
                result = true;
            }
        }

        return result;
    }

    private bool WindowedResolutionExists(ResolutionInfo checkRes)
    {
        return WindowedResolutionExists(checkRes.width, checkRes.height);
    }

    private bool WindowedResolutionExists(int width, int height)
    {
        bool result = false;

        foreach (var item in myWindowedResolutions)
        {
            if (item.width == width && item.height == height)
            {
                result = true;
            }
        }

        return result;
    }

    private string ResToString(ResolutionInfo res)
    {
        // Produces labels such as "1280 x 720".
        return res.width + " x " + res.height;
    }

    private string ResToString(Resolution res)
    {
        return res.width + " x " + res.height;
    }

    public void SetResolutionDropDown(bool fullScreen)
    {
        // Replaces the dropdown's options entirely rather than adding to them.
        dropdownMenu.ClearOptions();

        if (fullScreen)
        {
            dropdownMenu.AddOptions(myOptions);
            if(fullScreenInitialSelected != -1)
            {
                dropdownMenu.value = fullScreenInitialSelected;
            }
            else
            {
                // With no match for the saved size, the last option is selected.
                dropdownMenu.value = myOptions.Count - 1;
            }
        }
        else
        {
            dropdownMenu.AddOptions(myWindowOptions);
            if(windowInitialSelected!= -1)
            {
                dropdownMenu.value = windowInitialSelected;
            }
            else
            {
                dropdownMenu.value = myOptions.Count - 1;
            }
        }
    }
}
