/*
 * When enabled, fills a TextMeshPro label with prefix, a control representation for the action in
 * buttonName, and suffix. It first gives the label the current control sprite set from
 * ControlLookupManager. It then prefers the sprite string, falls back to the short display name,
 * and finally falls back to the raw action name. The label is left untouched if it is unassigned
 * or the lookup manager is not initialised.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;

public class DynamicButtonPromptLabel : MonoBehaviour
{
    public TextMeshProUGUI label;
    public string prefix;

    /// <summary>
    /// This keeps values that were serialized under the earlier field name, so existing scenes and
    /// prefabs still load their button name.
    /// </summary>
    [FormerlySerializedAs("cButtonName")]
    public string buttonName;
    public string suffix;

    private void OnEnable()
    {
        if(label != null)
        {
            if (ControlLookupManager.instance_Initialised)
            {
                // The sprite asset is assigned before the check below, so a null sprite set sends
                // the code to the text fallbacks, because sprite tags could not render.
                label.spriteAsset = ControlLookupManager.instance.currentControlSprites;

                string lookupResult = ControlLookupManager.instance.SmartSpriteStringFromActionName(buttonName);
                if(label.spriteAsset != null && !string.IsNullOrEmpty(lookupResult))
                {
                    label.text = prefix + lookupResult + suffix;
                }
                else
                {
                    lookupResult = ControlLookupManager.instance.SmartDisplayShortNameFromActionName(buttonName);

                    if(string.IsNullOrEmpty(lookupResult))
                    {
                        label.text = prefix + buttonName + suffix;
                    }
                    else
                    {
                        label.text = prefix + lookupResult + suffix;
                    }
                }
            }
        }   
    }
}
