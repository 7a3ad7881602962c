/*
 * Maps input names to display data for on-screen control prompts. ControlBinding entries, edited
 * in the inspector, pair a set of input strings with names, a Unity sprite and a TextMeshPro
 * sprite name, and ControlLookupManager searches them through BindingIndex. The FromActionName
 * methods first ask KeybindsManager for the input text bound to an action, then pass it to the
 * matching FromInputSystem method. The Smart variants fall back step by step to plainer text and
 * finally to the raw key or action name.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One inspector entry describing how an input is shown: display and short names, a Unity sprite, a
/// TextMeshPro sprite sheet and sprite name, the input strings it matches, and a separate input
/// list used on macOS.
/// </summary>
[System.Serializable]
public class ControlBinding
{
    public string name;
    public string shortName;
    public Sprite sprite;
    public string tmpSpriteSheet;
    public string tmpSpriteName;
    public List<string> inputs;
    public List<string> osxInputs;
    /// <summary>
    /// Platforms on which lookups skip this binding; see validPlatform.
    /// </summary>
    [SerializeField] private List<RuntimePlatform> excludedPlatforms;

    public ControlBinding() { }

    public ControlBinding(List<string> inputs)
    {
        this.inputs = inputs;
    }

    public ControlBinding(List<string> inputs, string name)
    {
        this.inputs = inputs;
        this.name = name;
    }

    public ControlBinding(List<string> inputs, string name, Sprite sprite)
    {
        this.inputs = inputs;
        this.name = name;
        this.sprite = sprite;
    }

    //Cleares empty inputs
    //Should be called before the bindings are used.
    public void ValidateInputs()
    {
        // Walks backwards so that RemoveAt doesn't shift entries not yet checked; null or empty
        // strings are dropped and a missing list becomes empty, so lookups can call Contains
        // without a null check.
        if (inputs != null)
        {
            for (int i = inputs.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(inputs[i]))
                {
                    inputs.RemoveAt(i);
                }
            }
        }
        else inputs = new List<string>();

        if (osxInputs != null)
        {
            for (int i = osxInputs.Count - 1; i >= 0; i--)
            {
                if (string.IsNullOrEmpty(osxInputs[i]))
                {
                    osxInputs.RemoveAt(i);
                }
            }
        }
        else osxInputs = new List<string>();
    }

    /// <summary>
    /// True when the exclusion list is absent or empty, or doesn't contain the running platform.
    /// </summary>
    public bool validPlatform
    {
        get
        {
            return excludedPlatforms == null || excludedPlatforms.Count <= 0 || !excludedPlatforms.Contains(Application.platform);
        }
    }
}

public class ControlLookupManager : Singleton<ControlLookupManager>
{
    /// <summary>
    /// Searched in order by BindingIndex, where the first matching entry wins.
    /// </summary>
    [SerializeField]
    private List<ControlBinding> bindingMaps;
    [SerializeField]
    private bool printDebug;

    [Header("Control Sprite Sheets")]
    [SerializeField] private TMP_SpriteAsset steamSpriteSheet;

    /// <summary>
    /// Always the Steam sheet; the sprite methods read its character and glyph tables.
    /// </summary>
    public TMP_SpriteAsset currentControlSprites { get { return steamSpriteSheet; } }

    /// <summary>
    /// Runs a plain Contains on inputs for entries valid on this platform; unlike BindingIndex it
    /// neither normalizes the name nor looks at osxInputs.
    /// </summary>
    public bool BindingIsMapped(string inputName)
    {
        bool isMapped = false;

        for (int i = 0; i < bindingMaps.Count; i++)
        {
            if (bindingMaps[i].validPlatform && bindingMaps[i].inputs.Contains(inputName))
            {
                isMapped = true;
                break;
            }
        }

        return isMapped;
    }

    /// <summary>
    /// Returns the position of the first non-null, platform-valid binding that contains the
    /// normalized name, or -1 when none does.
    /// </summary>
    private int BindingIndex(string inputName)
    {
        int foundIndex = -1;

        for (int i = 0; i < bindingMaps.Count; i++)
        {
            if (bindingMaps[i] != null && bindingMaps[i].validPlatform)
            {
                // Cleans the entry before matching so that both of its lists are non-null.
                bindingMaps[i].ValidateInputs();

                //formatting for unity input system
                inputName = inputName.Trim();
                // Normalization example: " Left Stick -" becomes "LeftStickNegative" and "Button+"
                // becomes "ButtonPositive"; repeating this on later loop passes leaves the name
                // unchanged.
                inputName = inputName.Replace(" ", "");
                inputName = inputName.Replace("-", "Negative");
                inputName = inputName.Replace("+", "Positive");

                // On macOS a binding that has osxInputs matches only against those, while one
                // without them falls back to its general inputs.
                if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                {
                    if (bindingMaps[i].osxInputs.Count > 0)
                    {
                        if (bindingMaps[i].osxInputs.Contains(inputName))
                        {
                            foundIndex = i;
                            break;
                        }
                    }
                    else
                    {
                        if (bindingMaps[i].inputs.Contains(inputName))
                        {
                            foundIndex = i;
                            break;
                        }
                    }
                }
                else
                {
                    if (bindingMaps[i].inputs.Contains(inputName))
                    {
                        foundIndex = i;
                        break;
                    }
                }
            }
        }

        return foundIndex;
    }

    /// <summary>
    /// Returns the associated ControlBinding class for the given inputKey
    /// </summary>
    /// <param name="inputKey">Input's key code</param>
    /// <returns>ControlBinding class for the given inputKey</returns>
    private ControlBinding BindingFromInputSystem(string inputKey)
    {
        // Null on a miss; each caller in this class checks for null before reading fields.
        ControlBinding foundBinding = null;

        int index = BindingIndex(inputKey);
        if (index >= 0)
        {
            foundBinding = bindingMaps[index];
        }
        else if (printDebug)
        {
            Debug.LogWarning("No Entry Found in Table: " + inputKey);
        }

        return foundBinding;
    }

    public string DisplayShortNameFromInputSystem(string inputKey)
    {
        // Empty when no binding matches; otherwise the binding's shortName as stored.
        string returnShortString = "";

        ControlBinding cBinding = BindingFromInputSystem(inputKey);
        if (cBinding != null)
        {
            returnShortString = cBinding.shortName;
        }

        if (printDebug)
        {
            Debug.Log("DisplayShortNameFromInputSystem - Input Key: " + inputKey + ", Short Name: " + returnShortString);
        }

        return returnShortString;
    }

    /// <summary>
    /// Get the short name for the key associated with a given actionName - using the InputSystem KeybindsManager
    /// </summary>
    public string DisplayShortNameFromActionName(string actionName)
    {
        string returnShortString = "";
        // Without an initialised KeybindsManager the action can't be turned into an input, so the
        // result stays empty.
        if (Singleton<KeybindsManager>.instance_Initialised)
        {
            // GetActionText supplies the input text for the action, which then goes through the
            // same lookup as a raw key.
            returnShortString = DisplayShortNameFromInputSystem(Singleton<KeybindsManager>.instance.GetActionText(actionName, false));
        }
        if (printDebug)
        {
            Debug.Log("DisplayShortNameFromActionName - Input Button: " + actionName + ", Short Name: " + returnShortString);
        }

        return returnShortString;
    }

    /// <summary>
    /// If we can look up a control sprite for the given key, return it as a string.
    /// If there is no entry in our sprite sheet, return the short name of the key instead. 
    /// </summary>
    public string SmartDisplayShortNameFromInputSystem(string inputKey)
    {
        string returnShortString = DisplayShortNameFromInputSystem(inputKey);
        // When no short name is mapped, the key text itself is shown.
        if (string.IsNullOrEmpty(returnShortString))
        {
            returnShortString = inputKey;
        }

        if (printDebug)
        {
            Debug.Log("SmartDisplayShortNameFromInputSystem - Input Button: " + inputKey + ", Short Name: " + returnShortString);
        }

        return returnShortString;
    }

    public string SmartDisplayShortNameFromActionName(string actionName)
    {
        string returnString = DisplayShortNameFromActionName(actionName);
        // Falls back to the action name itself, for example when KeybindsManager isn't initialised
        // yet or the binding has no short name.
        if (string.IsNullOrEmpty(returnString))
        {
            returnString = actionName;
        }
        if (printDebug)
        {
            Debug.Log("SmartDisplayShortNameFromActionName - Input Button: " + actionName + ", Short Name: " + returnString);
        }

        return returnString;
    }

    /// <summary>
    /// Return the associated control sprite's name found in our control sprite sheets
    /// Or empty if not found.
    /// </summary>
    private string SpriteNameFromInputSystem(string inputKey)
    {
        string returnString = "";
        ControlBinding cb = BindingFromInputSystem(inputKey);
        // The result stays empty when no binding matches or the binding has no TextMeshPro sprite
        // name; SpriteFromInputSystem uses that to skip the sheet lookup.
        if (cb != null && !string.IsNullOrEmpty(cb.tmpSpriteName))
        {
            returnString = cb.tmpSpriteName;
        }

        if (printDebug)
        {
            Debug.Log("SpriteNameFromInputSystem - Input Key: " + inputKey + ", Sprite Name: " + returnString);
        }

        return returnString;
    }

    /// <summary>
    /// Get the string representation of the control sprite from the ControlerSprites 
    /// based on the given input name, using the InputSystem
    /// </summary>
    /// <param name="inputName">input name associated with the action used</param>
    /// <returns>Input Action In String Format</returns>
    public string SpriteStringFromInputSystem(string inputName)
    {
        string returnString = "";
        ControlBinding cb = BindingFromInputSystem(inputName);
        if (cb != null)
        {
            // The tag needs both sprite fields; otherwise the binding's name is returned as plain
            // text.
            if (string.IsNullOrEmpty(cb.tmpSpriteName) || string.IsNullOrEmpty(cb.tmpSpriteSheet))
            {
                returnString = cb.name;
            }
            else
            {
                // TextMeshPro rich-text tag; for example tmpSpriteName "X" yields "<sprite
                // name=X>".
                returnString = "<sprite name=" + cb.tmpSpriteName + ">";
            }
        }

        if (printDebug)
        {
            Debug.Log("SpriteStringFromInputSystem - Input Key: " + inputName + ", Sprite String: " + returnString);
        }

        return returnString;
    }

    /// <summary>
    /// Get the string representation of the control sprite from the ControlerSprites 
    /// based on the given action name, using the InputSystem
    /// </summary>
    /// <param name="actionName">Action Name to look up with your specified InputActionAsset</param>
    public string SpriteStringFromActionName(string actionName)
    {
        string returnString = "";
        if (Singleton<KeybindsManager>.instance_Initialised)
        {
            returnString = SpriteStringFromInputSystem(Singleton<KeybindsManager>.instance.GetActionText(actionName, false));
        }

        if (printDebug)
        {
            Debug.Log("SpriteStringFromActionName - Input Button: " + actionName + ", Sprite String: " + returnString);
        }

        return returnString;
    }

    /// <summary>
    /// If we can look up a control sprite for the given action name, return it as a string.
    /// If there is no entry in our sprite sheet, return the short name of the action instead. 
    /// </summary>
    public string SmartSpriteStringFromActionName(string actionName)
    {
        // Fallback chain: the sprite tag, else the binding's name, else the short name, else the
        // action name (the last two through SmartDisplayShortNameFromActionName).
        string returnString = SpriteStringFromActionName(actionName);
        if (string.IsNullOrEmpty(returnString))
        {
            returnString = SmartDisplayShortNameFromActionName(actionName);
        }

        if (printDebug)
        {
            Debug.Log("SmartSpriteStringFromActionName - Input Button: " + actionName + ", Sprite String: " + returnString + ", Index: " + currentControlSprites.GetSpriteIndexFromName(returnString));
        }

        return returnString;
    }

    /// <summary>
    /// Gets the (unity) sprite associated with the given input key, using the unity input system.
    /// </summary>
    public Sprite SpriteFromInputSystem(string inputKey)
    {
        if (printDebug)
        {
            Debug.Log("ControlLookupManager.SpriteFromInputSystem(" + '"' + inputKey + '"' + ")");
        }

        Sprite returnSprite = null;
        // Two-step lookup in the TextMeshPro sprite asset: the sprite name gives a character
        // index, and that character's glyphIndex points into the glyph table, whose entry holds
        // the Unity sprite.
        string spriteName = SpriteNameFromInputSystem(inputKey);
        if (!string.IsNullOrEmpty(spriteName))
        {
            // GetSpriteIndexFromName returns -1 for an unknown name, which the range check below
            // rejects.
            int spriteCharacterIndex = currentControlSprites.GetSpriteIndexFromName(spriteName);
            if (printDebug)
            {
                Debug.Log("SpriteFromInputSystem - sprite character index: " + spriteCharacterIndex + ", sprite character list count: " + currentControlSprites.spriteCharacterTable.Count);
            }
            // Both indices are bounds-checked, and any failure leaves the result null.
            if (0 <= spriteCharacterIndex && spriteCharacterIndex < currentControlSprites.spriteCharacterTable.Count)
            {
                // glyphIndex is unsigned; the cast to int lets the same range test apply.
                int spriteGlyphIndex = (int)currentControlSprites.spriteCharacterTable[spriteCharacterIndex].glyphIndex;
                if (printDebug)
                {
                    Debug.Log("SpriteFromInputSystem - sprite glyph index: " + spriteGlyphIndex + ", sprite glyph list count: " + currentControlSprites.spriteGlyphTable.Count);
                }
                if (0 <= spriteGlyphIndex && spriteGlyphIndex < currentControlSprites.spriteGlyphTable.Count)
                {
                    returnSprite = currentControlSprites.spriteGlyphTable[spriteGlyphIndex].sprite;
                }
                else if (printDebug)
                {
                    Debug.Log("SpriteFromInputSystem - Sprite glyph index out of range! sprite glyph index: " + spriteGlyphIndex + ", sprite glyph list count: " + currentControlSprites.spriteGlyphTable.Count);
                }
            }
            else if (printDebug)
            {
                Debug.Log("SpriteFromInputSystem - Sprite character index out of range! sprite character index: " + spriteCharacterIndex + ", sprite character list count: " + currentControlSprites.spriteCharacterTable.Count);
            }
        }

        if (printDebug)
        {
            if (returnSprite != null)
            {
                Debug.Log("SpriteFromInputSystem - Input Key: " + inputKey + ", Sprite Name: " + returnSprite.name, returnSprite);
            }
            else
            {
                Debug.Log("SpriteFromInputSystem - Input Key: " + inputKey + ", Sprite Name: null");
            }
        }

        return returnSprite;
    }

    /// <summary>
    /// Gets the (unity) sprite associated with the given action name, using the unity input system.
    /// </summary>
    public Sprite SpriteFromActionName(string actionName)
    {
        if (printDebug)
        {
            Debug.Log("ControlLookupManager.SpriteFromActionName(" + '"' + actionName + '"' + ")\nKeybindsManager.instance_Initialised: " + Singleton<KeybindsManager>.instance_Initialised);
        }

        Sprite returnSprite = null;
        // Null when KeybindsManager isn't initialised or the action's input has no sprite.
        if (Singleton<KeybindsManager>.instance_Initialised)
        {
            returnSprite = SpriteFromInputSystem(Singleton<KeybindsManager>.instance.GetActionText(actionName, false));
        }

        if (printDebug)
        {
            if (returnSprite != null)
            {
                Debug.Log("SpriteFromcButton - Input Key: " + actionName + ", Sprite Name: " + returnSprite.name, returnSprite);
            }
            else
            {
                Debug.Log("SpriteFromcButton - Input Key: " + actionName + ", Sprite Name: null");
            }
        }

        return returnSprite;
    }
}
