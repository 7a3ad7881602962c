/*
 * Level-select widget that switches the chosen playable character between Sophia and Liam and
 * stores the choice on the level save manager. On enable it fills in a default choice, refreshes
 * the portrait and name, and writes an instruction line naming the toggle control. While the
 * selectable is interactable, each frame a press of the configured button flips the choice.
 * ChangeCharacter can also be called directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LevelSelectCharacterChooser : MonoBehaviour
{
    #region Classes, Structs & Enums

    public enum PlayerChangeOption
    {
        None = -2,
        Toggle = -1,
        Sophia = 0,
        Liam = 1
    }
    #endregion Classes, Structs & Enums

    #region Public Variables
    [Header("Configuration")]
    public PlayerChangeOption playerTarget;

    [Header("References")]
    public Image sophiaCharacterImage;
    public Image liamCharacterImage;
    public Selectable mySelectable;
    public TextMeshProUGUI characterNameText;

    [Header("Functionality")]
    public string changeCharacterButtonName;

    [Header("UI")]
    public TextMeshProUGUI instructionText;

    #endregion Public Variables

    #region Unity Callback Methods

    private void OnEnable()
    {
        // An unset choice defaults to Sophia so that a portrait is shown and the toggle has a
        // defined starting value.
        if (Singleton<LevelSaveManager>.instance.selectedCharacter == PlayerManager.Character.None)
        {
            Singleton<LevelSaveManager>.instance.selectedCharacter = PlayerManager.Character.Sophia;
        }
        UpdateDependants();

        if (instructionText != null && Singleton<ControlLookupManager>.instance_Initialised)
        {
            // The sprite asset is set before the text is built so that sprite tags in the lookup
            // string can render.
            instructionText.spriteAsset = Singleton<ControlLookupManager>.instance.currentControlSprites;
            string smartControlLooukp = Singleton<ControlLookupManager>.instance.SmartSpriteStringFromActionName(changeCharacterButtonName);
            // Fallback order: the control sprite string if a sprite asset exists, else the
            // control's short display name, else the raw action name.
            if (instructionText.spriteAsset != null && !string.IsNullOrEmpty(smartControlLooukp))
            {
                instructionText.text = $"Toggle with {smartControlLooukp}";
            }
            else
            {
                smartControlLooukp = Singleton<ControlLookupManager>.instance.SmartDisplayShortNameFromActionName(changeCharacterButtonName);
                if (string.IsNullOrEmpty(smartControlLooukp))
                {
                    instructionText.text = $"Toggle with {changeCharacterButtonName}";
                }
                else
                {
                    instructionText.text = $"Toggle with {smartControlLooukp}";
                }
            }
        }
    }

    void Update()
    {
        // The interactable check stops toggling while the widget is disabled in the UI.
        if (mySelectable.IsInteractable() && !string.IsNullOrEmpty(changeCharacterButtonName) && Singleton<KeybindsManager>.instance.GetButtonDown(changeCharacterButtonName))
        {
            ChangeCharacter();
        }
    }

    #endregion Unity Callback Methods

    #region Public Methods

    public void ChangeCharacter()
    {
        // Liam and Sophia swap; any other value, including None, resets to Sophia.
        switch (Singleton<LevelSaveManager>.instance.selectedCharacter)
        {
            case PlayerManager.Character.Liam:
                Singleton<LevelSaveManager>.instance.selectedCharacter = PlayerManager.Character.Sophia;
                break;
            case PlayerManager.Character.Sophia:
                Singleton<LevelSaveManager>.instance.selectedCharacter = PlayerManager.Character.Liam;
                break;
            default:
                Singleton<LevelSaveManager>.instance.selectedCharacter = PlayerManager.Character.Sophia;
                break;
        }
        UpdateDependants();
    }

    #endregion Public Methods

    #region Private Methods

    private void UpdateDependants()
    {
        if (sophiaCharacterImage != null)
        {
            // Each portrait is active only when it matches the current choice, so any other value
            // hides both.
            sophiaCharacterImage.gameObject.SetActive(Singleton<LevelSaveManager>.instance.selectedCharacter == PlayerManager.Character.Sophia);
        }
        if (liamCharacterImage != null)
        {
            liamCharacterImage.gameObject.SetActive(Singleton<LevelSaveManager>.instance.selectedCharacter == PlayerManager.Character.Liam);
        }

        if (characterNameText != null)
        {
            // The text is the enum member name; for example, Liam shows as "Liam".
            characterNameText.text = $"{Singleton<LevelSaveManager>.instance.selectedCharacter}";
        }
    }
    #endregion Private Methods
}
