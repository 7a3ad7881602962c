/*
 * Developer test panel that sends typed text to the journal manager as a new entry and triggers
 * setting or reverting a checkpoint. The input fields are cleared only after an entry is actually
 * sent.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalTestUI : MonoBehaviour {
    public InputField journalText;
    public InputField objectiveText;
    public InputField objectivePopupText;

    public void AddEntry() {
        if (journalText.text != "" || objectiveText.text != "") {
            JournalManager.instance.NewEntry(journalText.text, objectiveText.text, objectivePopupText.text);
            journalText.text = "";
            objectiveText.text = "";
            objectivePopupText.text = "";
        }
    }

    public void RevertToCheckpoint() {
        JournalManager.instance.RevertToLastCheckPoint();
    }

    public void SetNewCheckpoint() {
        JournalManager.instance.NewCheckPoint();
    }
}
