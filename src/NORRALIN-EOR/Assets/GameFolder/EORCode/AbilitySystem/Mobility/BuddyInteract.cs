/*
 * Interaction ability that picks the nearest usable interactable from a list kept by
 * AddInteractable and RemoveInteractable. It eases the player into the pose that interactable asks
 * for, then starts its animation and interaction. UseAbility chooses the target and starts the
 * AlignForAnimation coroutine; when alignment finishes, InteractionAligned sets the animator and
 * calls Interact. EndAbility clears the animation bool and ends the interaction. If EndAbility
 * arrives mid-alignment it only sets a flag, and the coroutine ends the ability afterwards. The
 * base update only runs while interaction control is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuddyInteract : PlayerAbility
{
    /// <summary>
    /// Interactables currently offered to the player; the add and remove methods keep it free of
    /// duplicates and nulls.
    /// </summary>
    public List<Interactable> currentInteractables;
    /// <summary>
    /// The interactable being aligned to or in use; null once the interaction ends.
    /// </summary>
    Interactable currentInteractable;
    public Animator myAnimator;

    PlayerCharacter myPlayerCharacter;
    bool aligning;
    /// <summary>
    /// Set when EndAbility is requested during alignment, so the end is applied after the coroutine
    /// finishes instead of interrupting it.
    /// </summary>
    bool endAfterAlignment;

    protected override void Start() {
        base.Start();
        currentInteractables = new List<Interactable>();
        myPlayerCharacter = GetComponent(typeof(PlayerCharacter)) as PlayerCharacter;
    }
    protected override void Update() {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Interaction)) {
            base.Update();
        }
    }

    protected override void UseAbility() {
        if(debug) Debug.Log("Interact.UseAbility()", this);

        if (currentInteractables != null && currentInteractables.Count > 0) {
            Interactable closestInteractable = null;
            float closestDist = float.PositiveInfinity;
            float dist = 0f;
            foreach(Interactable i in currentInteractables) {
                // Only interactables that accept the current movement mode compete; if none do,
                // nothing starts.
                if (i.CanBeInteractedWith(myPlayerCharacter.currentMovementMode)) {
                    // Uses full 3D distance, so height differences count too.
                    dist = Vector3.Distance(i.transform.position, transform.position);
                    if (dist < closestDist) {
                        closestDist = dist;
                        closestInteractable = i;
                    }
                }
            }
            if (closestInteractable != null) {
                InteractionBegin(closestInteractable);
                StartCoroutine(AlignForAnimation());
            }
        }
    }

    protected override void EndAbility() {
        if(debug) Debug.Log("Interact.EndAbility()", this);
        // Deferring keeps the coroutine from reading a null currentInteractable midway.
        if (aligning) {
            endAfterAlignment = true;
        }
        else {
            if (currentInteractable != null) {
                endAfterAlignment = false;
                if (myAnimator != null) {
                    // Only a named animation bool is cleared; the trigger path used by
                    // InteractionAligned has nothing to reset.
                    if (!string.IsNullOrEmpty(currentInteractable.animationValue))
                    {
                        myAnimator.SetBool(currentInteractable.animationValue, false);
                    }
                }
                currentInteractable.EndInteract();
                currentInteractable = null;
            }
        }
    }

    void InteractionBegin(Interactable i) {
        if(debug) Debug.Log("MobilityAction.MobilityActionBegin(" + i.name + ")", this);
        currentInteractable = i;
    }

    void InteractionAligned() {
        if (myAnimator != null) {
            // A named bool holds the animation for the whole interaction; without a name, a
            // one-shot Interact trigger fires instead.
            if (!string.IsNullOrEmpty(currentInteractable.animationValue)) {
                myAnimator.SetBool(currentInteractable.animationValue, true);
            }
            else {
                myAnimator.SetTrigger("Interact");
            }
        }
        currentInteractable.Interact(gameObject);
        InteractionComplete();
    }

    public void InteractionComplete() {

    }

    public void AddInteractable(Interactable i) {
        if(debug) Debug.Log("Interact.AddInteractable(" + i.name + ")", this);
        if (currentInteractables != null && i != null && !currentInteractables.Contains(i)) {
            currentInteractables.Add(i);
        }
    }

    public void RemoveInteractable(Interactable i) {
        if(debug) Debug.Log("Interact.RemoveInteractable(" + i.name + ")", this);
        if (currentInteractables != null && i != null && currentInteractables.Contains(i)) {
            currentInteractables.Remove(i);
            if (Singleton<WorldspaceIconManager>.instance != null)
            {
                // Removal also tells the icon manager that the interactable left range.
                Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(i);
            }
        }
    }

    IEnumerator AlignForAnimation() {
        aligning = true;
        // Each enabled requirement that is still off by more than 0.1 keeps the loop going; once
        // all are met, the loop stops before lerpTime runs out.
        bool keepLerping = true;
        Vector3 startPosition = transform.position;
        float startRotation = transform.eulerAngles.y;
        float timer = 0f;
        float lerpValue = 0f;
        while (keepLerping && timer < currentInteractable.lerpTime) {
            // The timer is clamped so the last step lands exactly on lerpValue 1. For example,
            // lerpTime 0.5 with 0.1 s frames gives 0.2, 0.4 and so on up to 1.0. A lerpTime of 0
            // skips the loop, and the interaction starts without moving.
            timer = Mathf.Min(timer + Time.deltaTime, currentInteractable.lerpTime);
            lerpValue = timer/currentInteractable.lerpTime;
            keepLerping = false;
            if (currentInteractable.requiresPosition) {
                if (Vector3.Distance(transform.position, currentInteractable.referenceTransform.position) > 0.1f) {
                    keepLerping = true;
                    // Interpolates from the captured start rather than the current pose, so
                    // progress follows time linearly.
                    transform.position = Vector3.Lerp(startPosition, currentInteractable.referenceTransform.position, lerpValue);
                }
            }
            if (currentInteractable.requiresRotation) {
                // Compares yaw only; pitch and roll are kept.
                if (Mathf.Abs(transform.eulerAngles.y - currentInteractable.referenceTransform.eulerAngles.y) > 0.1f) {
                    keepLerping = true;
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startRotation, currentInteractable.referenceTransform.eulerAngles.y, lerpValue), transform.eulerAngles.z);
                }
            }
            if (currentInteractable.requiresFacingTransform) {
                if (GetAngleBetweenForwardAndFacingTransform(transform, currentInteractable.referenceTransform) > 0.1f) {
                    keepLerping = true;
                    // The yaw that would point the player at the reference, recomputed each frame
                    // as the player moves.
                    float targetRotation = Quaternion.LookRotation(currentInteractable.referenceTransform.position - transform.position).eulerAngles.y;
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startRotation, targetRotation, lerpValue), transform.eulerAngles.z);
                }
            }
            if(currentInteractable.requiresDistance) {
                if (Vector3.Distance(transform.position, currentInteractable.referenceTransform.position) > 0.1f) {
                    keepLerping = true;
                    // Places the player on the horizontal line from the reference through the
                    // player, requiredDistance away. For example, an offset of (3,0,4) with
                    // distance 2 gives the reference plus (1.2,0,1.6).
                    Vector3 requiredPosition = transform.position - currentInteractable.referenceTransform.position;
                    requiredPosition.y = 0f;
                    requiredPosition = (requiredPosition.normalized * currentInteractable.requiredDistance) + currentInteractable.referenceTransform.position;
                    transform.position = Vector3.Lerp(startPosition, requiredPosition, lerpValue);
                    if (debug) {
                        Debug.DrawLine(currentInteractable.referenceTransform.position, requiredPosition, Color.green, 0.5f);
                    }
                }
            }
            
            // Waits for the end of each frame, so one step runs per frame.
            yield return new WaitForEndOfFrame();
        }
        InteractionAligned();
        aligning = false;
        // Applies an end request that arrived while aligning.
        if (endAfterAlignment) {
            EndAbility();
        }
    }

    float GetAngleBetweenForwardAndFacingTransform(Transform from, Transform to) {
        // Works on the horizontal plane only: forward and direction are flattened to x and z, and
        // the result is an unsigned angle from 0 to 180 degrees.
        Vector2 fromForward = new Vector2(transform.forward.x, transform.forward.z);
        Vector3 toDir = to.position - from.position;
        Vector2 toDirForward = new Vector2(toDir.x, toDir.z);
        return Vector2.Angle(fromForward, toDirForward);
    }

    public bool HaveValidInteractable() {
        return HaveValidInteractable(myPlayerCharacter.currentMovementMode);
    }

    /// <summary>
    /// Returns true as soon as one listed interactable accepts the mode; an empty list gives false.
    /// </summary>
    public bool HaveValidInteractable(PlayerCharacter.MovementMode movementMode) {
        foreach (Interactable i in currentInteractables) {
            if (i.CanBeInteractedWith(movementMode)) {
                return true;
            }
        }
        return false;
    }
}
