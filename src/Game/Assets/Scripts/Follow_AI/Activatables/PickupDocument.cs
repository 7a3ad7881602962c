/*
 * Represents a collectible document in the scene. Start registers the document with the player
 * document manager and then sets the visuals to match its collected state. Activation records the
 * find, plays the pickup animation and hides the interactable and the model. The same visual
 * update runs again when a checkpoint reset starts. It first waits for the document manager to
 * finish loading, then shows the pickup unless it is already collected or the document ignores
 * collected status.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupDocument : Activatable
{
    public DocumentObj myDocument;
    public Animation pickupAnimation;
    public Interactable pickupInteractable;
    public GameObject modelGameObject;
    public bool showCollectionPopup = true;

    /// <summary>
    /// Stays false until Start has registered the document; a checkpoint reset before then leaves
    /// the visuals untouched.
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

        // Runs after registration, since the coroutine does nothing while the flag is false.
        UpdateBasedOnCollectedState();
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("PickupDocument.VirtualActivate()", this);
        }

        PlayerDocumentManager.instance.FoundDocument(myDocument, showCollectionPopup);

        if (pickupAnimation != null)
        {
            pickupAnimation.Play();
        }

        if (pickupInteractable != null)
        {
            pickupInteractable.gameObject.SetActive(false);
        }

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
            // Polls once per frame until the document manager reports that documents are loaded.
            while (!PlayerDocumentManager.instance.documentsLoaded)
            {
                yield return null;
            }

            // A null document counts as not shown; ignoreCollectedStatus keeps the pickup visible
            // even after collection.
            bool shouldCollectibleBeShown = myDocument != null
                && (myDocument.ignoreCollectedStatus || !PlayerDocumentManager.instance.IsDocumentCollected(myDocument)
            );


            if (pickupAnimation != null)
            {
                // Samples the clip at 0 for the visible pose or at its full length for the
                // collected pose, which poses the object without playing the animation.
                pickupAnimation.clip.SampleAnimation(pickupAnimation.gameObject, shouldCollectibleBeShown ? 0f : pickupAnimation.clip.length);
            }
            else if (modelGameObject != null)
            {
                // The model is toggled only when there is no animation, so with both set, the
                // animation alone controls how it looks.
                modelGameObject.SetActive(shouldCollectibleBeShown);
            }

            if (pickupInteractable != null)
            {
                pickupInteractable.gameObject.SetActive(shouldCollectibleBeShown);
            }
        }
    }
}
