/*
 * Represents a collectible mail item. It registers with the player document manager in Start,
 * hides its model when collected, and reruns the visibility check when a checkpoint reset starts.
 * The check waits until the documents are loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupMail : Activatable
{
    public MailObj myDocument;
    public GameObject modelGameObject;

    /// <summary>
    /// Guards the visibility update until Start has registered the mail, so an early checkpoint
    /// reset does nothing.
    /// </summary>
    bool documentRegistered = false;

    protected override void OnEnable()
    {
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    protected override void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    private void SaveManager_checkPointResetStarted()
    {
        UpdateBasedOnCollectedState();
    }

    void Start()
    {
        PlayerDocumentManager.instance.RegisterDocument(myDocument);
        documentRegistered = true;

        UpdateBasedOnCollectedState();
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("Activatable.VirtualActivate()", this);
        }

        // Activation always records the mail as found, and the model is hidden here immediately.
        PlayerDocumentManager.instance.FoundMail(myDocument);

        if (modelGameObject != null)
        {
            modelGameObject.SetActive(false);
        }
    }

    public void UpdateBasedOnCollectedState()
    {
        StartCoroutine(UpdateBasedOnCollectedStateCoroutine());
    }

    IEnumerator UpdateBasedOnCollectedStateCoroutine()
    {
        if (documentRegistered)
        {
            // Yields one frame at a time until the document manager has loaded its documents.
            while (!PlayerDocumentManager.instance.documentsLoaded)
            {
                yield return null;
            }

            // Shown when the mail exists and is either uncollected or marked to ignore its
            // collected status.
            bool shouldCollectibleBeShown = myDocument != null
                && (myDocument.ignoreCollectedStatus || !PlayerDocumentManager.instance.IsDocumentCollected(myDocument)
            );

            if (modelGameObject != null)
            {
                modelGameObject.SetActive(shouldCollectibleBeShown);
            }
        }
    }
}
