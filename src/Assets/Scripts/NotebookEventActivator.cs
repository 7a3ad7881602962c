/*
 * Subscribes to one static NotebookManager event picked by activateEvent (notebook open, panel
 * open or close) and unsubscribes the same one on disable. Each time it fires, it tries the
 * activatables. The panel-open option can be limited to one panel.
 */
using UnityEngine;

public class NotebookEventActivator : Activator
{
    public enum ActivateEvent { NotebookOpen, NotebookPanelOpen, NotebookClose }
    public ActivateEvent activateEvent;
    [Tooltip("Which panel must be opened to activate (None = any panel).  Only relevant for the NotebookPanelOpened activate event.")]
    public NotebookManager.NotebookPanel requiredPanel;

    /// <summary>
    /// activateEvent is read again in OnDisable, so it must stay the same while enabled for the
    /// handler added here to be removed.
    /// </summary>
    private void OnEnable()
    {
        if(debug) Debug.Log("NotebookEventActivator.OnEnable()", this);
        if (activateEvent == ActivateEvent.NotebookOpen)
        {
            NotebookManager.notebookOpened += NotebookManager_notebookOpened;
        }
        if(activateEvent == ActivateEvent.NotebookPanelOpen)
        {
            NotebookManager.notebookPanelOpened += NotebookManager_notebookPanelOpened;
        }
        if(activateEvent == ActivateEvent.NotebookClose)
        {
            NotebookManager.notebookClosed += NotebookManager_notebookClosed;
        }
    }

    private void OnDisable()
    {
        if (debug) Debug.Log("NotebookEventActivator.OnDisable()", this);
        if (activateEvent == ActivateEvent.NotebookOpen)
        {
            NotebookManager.notebookOpened -= NotebookManager_notebookOpened;
        }
        if (activateEvent == ActivateEvent.NotebookPanelOpen)
        {
            NotebookManager.notebookPanelOpened -= NotebookManager_notebookPanelOpened;
        }
        if (activateEvent == ActivateEvent.NotebookClose)
        {
            NotebookManager.notebookClosed -= NotebookManager_notebookClosed;
        }
    }

    private void NotebookManager_notebookOpened()
    {
        TryActivateActivatables();
    }

    private void NotebookManager_notebookPanelOpened(NotebookManager.NotebookPanel openedPanel)
    {
        // None accepts every panel; any other value must equal the opened panel exactly.
        // requiredPanel has no effect for the open and close options.
        if(requiredPanel == NotebookManager.NotebookPanel.None || openedPanel == requiredPanel)
        {
            TryActivateActivatables();
        }
    }

    private void NotebookManager_notebookClosed()
    {
        TryActivateActivatables();
    }
}
