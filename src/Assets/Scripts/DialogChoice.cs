using UnityEngine;
using UnityEngine.UI;

// One response button of a dialog: shows the choice's text and, when clicked, makes that choice in the DialogManager.
public class DialogChoice : MonoBehaviour
{
    public int choiceIndex;
    public Text choiceText;

    private void Awake()
    {
        Button button = GetComponentInChildren<Button>();
        if (button != null)
        {
            button.onClick.AddListener(MakeChoice);
        }
    }

    public void MakeChoice()
    {
        Singleton<DialogManager>.instance.MakeChoice(choiceIndex);
    }
}
