/*
 * Applies and saves one settings panel chosen by an action string, and is located through a cached
 * scene lookup.
 */
using UnityEngine;

public class modalSettingsControl : MonoBehaviour {

    public SaveSettings audioPanelSave;
    public SaveSettings videoPanelSave;
    public SaveSettings controlPanelSave;
    public SaveSettings keybindPanelSave;

 	private static modalSettingsControl modalSettings;
    
    /// <summary>
    /// Searches only while the cache is empty. If no active instance exists, it logs an error and
    /// returns null.
    /// </summary>
    public static modalSettingsControl Instance ()
        {
            if (!modalSettings)
            {
                modalSettings = FindObjectOfType (typeof(modalSettingsControl)) as modalSettingsControl;

                if (!modalSettings){
               
                         Debug.LogError ("There needs to be one active modalSettingsControl script on a GameObject in your scene.");
                }
            }

            return modalSettings;
        }

/// <summary>
/// Matches exact strings. For "applyVideo", the GraphicsPanel on the same object, if present,
/// applies the graphics settings before the save. Unmatched strings do nothing.
/// </summary>
public void inputModalAction(string newModalAction)
    {
        if (newModalAction == "applySound")
        {
            Debug.Log ("APPLY AUDIO");

            audioPanelSave.SaveCurrentSettings();

           
        }
        else if (newModalAction == "applyVideo")
        {
            print ("APPLY VIDEO");
            
                GraphicsPanel profile = videoPanelSave.GetComponent<GraphicsPanel>();

                if (profile != null)
                {
                    profile.ApplyGraphicsSettings();
                }

            videoPanelSave.SaveCurrentSettings();

        }
     else if (newModalAction == "applyControls")
        {
            print ("APPLY CONTROLS");
           
            controlPanelSave.SaveCurrentSettings();

        }
     else if (newModalAction == "applyKeybinds")
        {
            print ("APPLY KEYBINDS");
           
            keybindPanelSave.SaveCurrentSettings();

        }


    }
}
