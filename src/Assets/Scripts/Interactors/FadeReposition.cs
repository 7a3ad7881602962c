/*
 * Fades the screen and, once it is fully faded out, moves an object to the destination's position
 * and rotation. It runs on interaction or, when repositionOnTriggerEnter is set, for any collider
 * entering the trigger.
 */
using System.Diagnostics;
using UnityEngine;

public class FadeReposition : Interactable
{
    [Space(10)]
    public Transform destination;
    public float fadeDuration;
    public bool repositionOnTriggerEnter;

    private GameObject objectToReposition;

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if(debug) UnityEngine.Debug.Log("FadeReposition.Interact()", this);

        FadeAndReposition(callerObject);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);

        if(repositionOnTriggerEnter)
        {
            FadeAndReposition(other.gameObject);
        }
    }

    public void FadeAndReposition (GameObject newObjectToReposition)
    {
        // objectToReposition doubles as a busy flag: further requests are ignored until the
        // faded-out event clears it.
        if(objectToReposition == null)
        {
            this.objectToReposition = newObjectToReposition;
            ScreenFade.TransitionFade(fadeDuration, 0.5f, fadeDuration, Color.black);
            ScreenFade.fadeEvent += ScreenFade_fadeEvent;
        }
    }

    private void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        if(status == ScreenFade.FadeStatus.FadedOut)
        {
            if(objectToReposition != null)
            {
                this.objectToReposition.transform.position = destination.position;
                this.objectToReposition.transform.rotation = destination.rotation;
            }

            objectToReposition = null;

            // Unsubscribes once handled, so later fades started elsewhere do not move anything.
            ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
        }
    }
}
