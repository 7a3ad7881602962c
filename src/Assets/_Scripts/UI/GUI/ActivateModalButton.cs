/*
 * UI hook that opens the reset-defaults modal for one settings category, passing returnItem on to
 * ModalCanvasManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivateModalButton : MonoBehaviour
{
    //! Public Members
    public ResetDefaultsButton.SettingsCategory settingsDefaultCategory;
    public Selectable returnItem;

    //! Public Functions
    public void UseMe()
    {
        ModalCanvasManager.instance.ActivateResetDefaultsModal(settingsDefaultCategory, returnItem);
    }
}
