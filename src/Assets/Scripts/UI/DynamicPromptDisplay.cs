/*
 * Shows or hides a prompt panel by activating displayRoot, and starts hidden. One DisplayPrompt
 * overload sets literal text. The other builds prefix, control, suffix in the same order of
 * fallbacks as the button prompt label: sprite string when the text has a sprite asset, then short
 * display name, then the raw key name. Both overloads activate the panel after the text is
 * written.
 */
using UnityEngine;
using TMPro;

public class DynamicPromptDisplay : MonoBehaviour
{
    public GameObject displayRoot;
    public TextMeshProUGUI promptText;

    // Start is called before the first frame update
    void Start()
    {
        // Hiding at Start means the panel is only visible after a DisplayPrompt call.
        HidePrompt();
    }

    public void DisplayPrompt(string text)
    {
        promptText.text = text;

        displayRoot.SetActive(true);
    }

    public void DisplayPrompt(string prefix, string cInputKeyName, string suffix)
    {
        // Without an initialised lookup manager, or with an empty key name, the name is inserted
        // as given; a null name concatenates as empty text, leaving just prefix and suffix.
        if (ControlLookupManager.instance_Initialised && !string.IsNullOrEmpty(cInputKeyName))
        {
            // The control sprites are assigned only when no sprite asset is set yet, so an asset
            // assigned in the inspector is kept.
            if (promptText.spriteAsset == null)
            {
                promptText.spriteAsset = ControlLookupManager.instance.currentControlSprites;
            }

            string lookupResult = ControlLookupManager.instance.SmartSpriteStringFromActionName(cInputKeyName);
            if (promptText.spriteAsset != null && !string.IsNullOrEmpty(lookupResult))
            {
                promptText.text = prefix + lookupResult + suffix;
            }
            else
            {
                lookupResult = ControlLookupManager.instance.SmartDisplayShortNameFromActionName(cInputKeyName);
                if(string.IsNullOrEmpty(lookupResult))
                {
                    promptText.text = prefix + cInputKeyName + suffix;
                }
                else
                {
                    promptText.text = prefix + lookupResult + suffix;
                }                
            }
        }
        else
        {
            promptText.text = prefix + cInputKeyName + suffix;
        }
        

        displayRoot.SetActive(true);
    }

    public void HidePrompt()
    {
        displayRoot.SetActive(false);
    }
}
