using UnityEngine;
using UnityEngine.UI;

// The settings menus' modal canvas: asks to confirm a reset to defaults for a settings category, then gives the selection back.
public class ModalCanvasManager : Singleton<ModalCanvasManager>
{
    public GameObject resetDefaultsModal;
    public Text resetDefaultsText;
    public ResetDefaultsButton resetDefaultsButton;
    public Selectable initialSelection;

    private Selectable returnItem;

    public void ActivateResetDefaultsModal(ResetDefaultsButton.SettingsCategory category, Selectable newReturnItem)
    {
        returnItem = newReturnItem;
        resetDefaultsButton.mySettingsCategory = category;
        if (resetDefaultsText != null)
        {
            resetDefaultsText.text = category == ResetDefaultsButton.SettingsCategory.All
                ? "Reset all settings to defaults?"
                : "Reset " + category.ToString() + " settings to defaults?";
        }

        resetDefaultsModal.SetActive(true);
        if (initialSelection != null)
        {
            initialSelection.Select();
        }
    }

    // Confirm and cancel buttons both close the modal (confirm also runs its ResetDefaultsButton).
    public void CloseModal()
    {
        resetDefaultsModal.SetActive(false);
        if (returnItem != null)
        {
            returnItem.Select();
        }
        returnItem = null;
    }
}
