/*
 * Opens a tutorial document in the notebook when activated. When the notebook is next closed, it
 * can start a dialog story at the player.
 */
using UnityEngine;

public class ShowTutorialLoreDocument : Activatable
{
    /// <summary>
    /// Set on activation and cleared on the next notebook close, so only the first close after
    /// activation can start the dialog.
    /// </summary>
    public bool showingLoreDocument;
    public string documentImageName;

    public string closeDialogChapter = "";
    public string closeDialogParagraph = "default";

    protected override void OnEnable()
    {
        NotebookManager.notebookClosed += NotebookClosed;
    }

    protected override void OnDisable()
    {
        NotebookManager.notebookClosed -= NotebookClosed;
    }

    void NotebookClosed()
    {
        if (showingLoreDocument)
        {
            showingLoreDocument = false;

            // Both chapter and paragraph must be non-empty, and the chapter is empty by default,
            // so no dialog starts unless a chapter is set.
            if (!string.IsNullOrEmpty(closeDialogChapter) && !string.IsNullOrEmpty(closeDialogParagraph))
            {
                Singleton<DialogManager>.instance.StartStory(closeDialogChapter, closeDialogParagraph, Singleton<PlayerManager>.instance.player.transform);
            }
        }
    }

    protected override void VirtualActivate()
    {
        // Activation does nothing until the notebook manager is initialised.
        if (Singleton<NotebookManager>.instance_Initialised)
        {
            Debug.Log("Show Document");
            showingLoreDocument = true;
            Singleton<NotebookManager>.instance.ShowTutorialDocument(documentImageName);
        }
    }
}
