/*
 * Tracks the interactables the player is near, picks the closest one that both accepts the current
 * movement mode and lies inside its facing angle, and runs the interaction with it. Each frame
 * that interaction control is enabled, Update refreshes the angle flags, picks the closest target
 * again, reports focus changes to WorldspaceIconManager, then runs the base Update. UseAbility
 * starts with the wayglass target if one is set, otherwise the closest one; UseInteractByType
 * marks it in use and then either waits in HandleLongPress or goes straight to AlignForAnimation.
 * AlignForAnimation eases the player into the target's pose, fires the animation and
 * Interactable.Interact, then calls InteractionComplete. InteractionComplete, also reached from
 * EndAbility, does nothing while aligning or waiting on a long press, so a release during those
 * phases is settled by the coroutines themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using ControlType = ControlManager.ControlType;

public class Interact : PlayerAbility
{
    /// <summary>
    /// Fraction of longPressTime held since startPressTime, clamped to 0..1; with longPressTime 2,
    /// a hold of 0.5s gives 0.25 and a hold of 3s gives 1.
    /// </summary>
    public float holdTimeNormalized => Mathf.Clamp((Time.time - startPressTime) / longPressTime, 0.0f, 1.0f);

    public Animator myAnimator;
    /// <summary>
    /// Filled only through AddInteractable and RemoveInteractable, which keep nulls and duplicates
    /// out; the loops below still skip entries that compare equal to null, as destroyed objects do.
    /// </summary>
    public List<Interactable> nearbyInteractables;
    /// <summary>
    /// Reset to null and chosen again every frame while interaction control is enabled;
    /// prevClosestInteractable keeps last frame's choice so a change of focus can be detected.
    /// </summary>
    Interactable closestInteractable;
    Interactable prevClosestInteractable;
    public PlayerMovement_Base myPlayerMovement;
    public bool ignoreMaxAngle;             // Ignore angle required to be within for an interact to occur? e.g. turning is more finnicky in 3D Movement mode, so it should be cheated.

    Interactable inUseInteractable;         // The interactable that is currently being interacted with. Set to private to stop sub instances from messing it up.
    bool interacting;                       // Are we currently interacting with something? Relating to inUseInteractable.

    bool aligning;                          // Are we currently aligning to an object?
    bool handlingLongPress;                 // Are we currently handling a long press?

    public Slingshot mySlingshot;
    /// <summary>
    /// Set by AddWayglassInteractable; while non-null it wins over closestInteractable in
    /// UseAbility, and it keeps base.Update running during an active wayglass even when interaction
    /// control is off.
    /// </summary>
    Interactable wayglassInteractable;
    Wayglass mySpyglass;

    /// <summary>
    /// Kept so that a wait still running can be stopped before a new one starts; the coroutine
    /// clears it when it ends.
    /// </summary>
    Coroutine handleLongPressCoroutine;



    // Very important function that clears inact on disable. Also it's kind of cheeky.
    void OnDisable()
    {
        // The null-conditional is needed because the list is only created in Start, and OnDisable
        // can run on an object that was never started.
        nearbyInteractables?.Clear();
    }

    protected override void Start()
    {
        base.Start();
        // Any list assigned before this point is replaced, and AddInteractable drops calls made
        // before Start because of its null check.
        nearbyInteractables = new List<Interactable>();

        if (myPlayerMovement == null)
        {
            // Falls back to a movement component on the same GameObject; if there is none, angle
            // checks and closest selection both skip every entry.
            myPlayerMovement = GetComponent(typeof(PlayerMovement_Base)) as PlayerMovement_Base;
        }

        if (mySpyglass == null)
        {
            mySpyglass = GetComponent<Wayglass>();
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlType.Interaction))
        {
            // Captured before the reset so that emptying the list still counts as a change, from
            // the old target to null.
            prevClosestInteractable = closestInteractable;
            closestInteractable = null;

            if (nearbyInteractables.Count > 0)
            {
                UpdateInteractablesStatus();
                GetClosestInteractable();
            }

            // Icons are told only when the focus actually changes and the icon manager has been
            // set up; otherwise the change is not reported.
            if (prevClosestInteractable != closestInteractable && Singleton<WorldspaceIconManager>.instance_Initialised)
            {
                // World-space icon mode swaps focus in one call; the other mode sends a leave for
                // the old target and an enter for the new one.
                if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons)
                {
                    Singleton<WorldspaceIconManager>.instance.SwitchFocusedInteractable(closestInteractable, prevClosestInteractable);
                }
                else
                {
                    if (prevClosestInteractable != null)
                        Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(prevClosestInteractable);

                    if (closestInteractable != null)
                        Singleton<WorldspaceIconManager>.instance.EnterInteractRange(closestInteractable);
                }
            }

            // The base Update is skipped entirely when interaction control is off, unless a
            // wayglass target is active.
            base.Update();
        }
        else if (mySpyglass != null && mySpyglass.wayglassActive &&
            wayglassInteractable != null)
        {
            base.Update();
        }
    }

    /// <summary>
    /// A press is ignored while an interaction is in progress or the slingshot is active; if
    /// targets are nearby but none passes the angle and mode filters, closestInteractable is null
    /// and nothing starts.
    /// </summary>
    protected override void UseAbility()
    {
        if (debug)
        {
            Debug.Log("Interact.UseAbility()", this);
        }

        if (!interacting)
        {
            if ((nearbyInteractables != null && nearbyInteractables.Count > 0) || wayglassInteractable != null)
            {
                if (mySlingshot == null || !mySlingshot.slingshotActive)
                {
                    if (wayglassInteractable != null)
                    {
                        if (debug)
                        {
                            Debug.Log("Wayglass interactable", wayglassInteractable);
                        }
                        UseInteractByType(wayglassInteractable);
                    }
                    else if (closestInteractable != null)
                    {
                        if (debug)
                        {
                            Debug.Log("Closest interactable", closestInteractable);
                        }
                        UseInteractByType(closestInteractable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the interaction as started before anything else, so UseAbility rejects further
    /// presses. LongPress waits without a short-press fallback, PressAndLongPress lets a short
    /// press act as a normal interact, and every other type aligns at once as a primary interact.
    /// startPressTime is reset here so holdTimeNormalized and the wait both measure from this
    /// press.
    /// </summary>
    protected void UseInteractByType(Interactable interactable)
    {
        InteractionBegin(interactable);
        
        if (interactable.myType == Interactable.InteractableType.LongPress)
        {
            startPressTime = Time.time;
            // Any earlier wait still running is stopped so that only one long-press coroutine acts
            // on inUseInteractable.
            if (handleLongPressCoroutine != null)
                StopCoroutine(handleLongPressCoroutine);
            handleLongPressCoroutine = StartCoroutine(HandleLongPress(false));
        }
        else if (interactable.myType == Interactable.InteractableType.PressAndLongPress)
        {
            startPressTime = Time.time;
            if (handleLongPressCoroutine != null)
                StopCoroutine(handleLongPressCoroutine);
            handleLongPressCoroutine = StartCoroutine(HandleLongPress(true));
        }
        else
        {
            StartCoroutine(AlignForAnimation(false));
        }
    }

    /// <summary>
    /// Has no effect while AlignForAnimation or HandleLongPress is running, because
    /// InteractionComplete checks their flags.
    /// </summary>
    protected override void EndAbility()
    {
        if (debug)
        {
            Debug.Log("Interact.EndAbility()", this);
        }

        InteractionComplete();
    }

    // Method to mark whether interactable is within players max angle to interact.
    private void UpdateInteractablesStatus()
    {
        // Compares yaw only, since both vectors are flattened onto the XZ plane. With a target
        // directly to the player's right, the dot product is 0 and theta is 90, so a
        // maxInteractAngle of 60 sets the flag false. When ignoreMaxAngle is set or there is no
        // movement component, the flags keep their old values.
        foreach (Interactable interactable in nearbyInteractables)
        {
            if (myPlayerMovement != null && interactable != null && !ignoreMaxAngle)
            {
                // Get angle
                Vector3 toVector        = Vector3.Normalize(interactable.transform.position - myPlayerMovement.transform.position);
                toVector                = new Vector3(toVector.x, 0.0f, toVector.z).normalized;
                Vector3 facingVector    = myPlayerMovement.transform.forward;
                facingVector            = new Vector3(facingVector.x, 0.0f, facingVector.z).normalized;
                // Acos of the dot of two unit vectors gives 0..180 degrees.
                var theta               = Mathf.Acos(Vector3.Dot(toVector, facingVector)) * 180 / Mathf.PI;
                if (theta > 180.0f)
                {
                    theta               = 360.0f - theta;
                }
                interactable.withinPlayerMaxAngle = (theta <= interactable.maxInteractAngle);
            }
        }
    }

    // Method to get closest interactable.
    private Interactable GetClosestInteractable()
    {
        // Writes into closestInteractable directly and relies on Update having set it to null
        // first. It compares squared distances, which rank targets the same as real distances, and
        // because the test is a strict less-than, the earlier list entry wins a tie.
        float closestDist   = Mathf.Infinity;
        float distance      = 0.0f;

        foreach (Interactable interactable in nearbyInteractables)
        {
            if (myPlayerMovement != null && interactable != null && interactable.CanBeInteractedWith(myPlayerMovement.currentMovementMode))
            {
                // If the interactible is in front of player
                if (interactable.withinPlayerMaxAngle || ignoreMaxAngle)
                {
                    distance = (interactable.transform.position - transform.position).sqrMagnitude;
                    if (distance < closestDist)
                    {
                        closestDist = distance;
                        closestInteractable = interactable;
                    }
                }
            }
        }

        return closestInteractable;
    }

    private void InteractionBegin(Interactable i)
    {
        if (debug)
        {
            Debug.Log("Interact.InteractionBegin(" + i.name + ")", this);
        }

        interacting = true;
        inUseInteractable = i;
    }

    /// <summary>
    /// Ends the interaction only when no alignment or long-press wait is running. After EndInteract
    /// the reference is cleared, so a second call only resets interacting.
    /// </summary>
    private void InteractionComplete()
    {
        if (debug)
        {
            Debug.Log($"Interact.InteractionEnd()\n" +
                $"Aligning: {aligning}\n" +
                $"Handling Long Press: {handlingLongPress}\n" +
                $"In Use Interactable Type: {(inUseInteractable != null ? inUseInteractable.myType.ToString() : "NULL")}"
                , this);
        }

        if (!aligning && !handlingLongPress)
        {
            if (inUseInteractable != null)
            {
                Interactable.InteractableType type = inUseInteractable.myType;

                // Handle special triggers (booleans)
                if (myAnimator != null)
                {
                    // PressAndRelease sets its bool true in InteractionAligned, so it is set back
                    // to false here; Press uses a trigger, which needs no reset.
                    if (!string.IsNullOrEmpty(inUseInteractable.animationValue) && type == Interactable.InteractableType.PressAndRelease)
                    {
                        myAnimator.SetBool(inUseInteractable.animationValue, false);
                    }
                }

                inUseInteractable.EndInteract();

                inUseInteractable = null;
            }

            interacting = false;
        }
    }


    /// <summary>
    /// An animationValue of "None" means no animator call, and an empty one falls back to the
    /// generic "Interact" trigger. A named value on a type other than Press or PressAndRelease also
    /// sets nothing. Interact is called on the target whether or not there is an animator.
    /// </summary>
    private void InteractionAligned(bool secondaryInteract)
    {
        if (debug)
        {
            Debug.Log("Interact.InteractionAligned()", this);
        }

        // Animate
        // Handle animation things
        if (myAnimator != null)
        {
            if (!string.IsNullOrEmpty(inUseInteractable.animationValue))
            {
                if (inUseInteractable.animationValue != "None")
                {
                    switch (inUseInteractable.myType)
                    {
                        case Interactable.InteractableType.Press:
                            myAnimator.SetTrigger(inUseInteractable.animationValue);
                            break;
                        case Interactable.InteractableType.PressAndRelease:
                            myAnimator.SetBool(inUseInteractable.animationValue, true);
                            break;
                    }
                }
            }
            else
            {
                myAnimator.SetTrigger("Interact");
            }
        }

        inUseInteractable.Interact(gameObject, secondaryInteract);
    }

    // Add interactable to list
    public void AddInteractable(Interactable i)
    {
        if (debug)
        {
            Debug.Log("Interact.AddInteractable(" + i.name + ")", this);
        }

        // Add interactable to list
        if (nearbyInteractables != null && i != null && !nearbyInteractables.Contains(i))
        {
            nearbyInteractables.Add(i);
        }
    }

    // Remove interactable from list
    public void RemoveInteractable(Interactable i)
    {
        if (debug)
        {
            Debug.Log("Interact.RemoveInteractable(" + i.name + ")", this);
        }

        // Remove interactable from list
        if (nearbyInteractables != null && i != null && nearbyInteractables.Contains(i))
        {
            nearbyInteractables.Remove(i);

            if (Singleton<WorldspaceIconManager>.instance != null && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons)
            {
                Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(i);

                if (nearbyInteractables.Count == 0)
                    closestInteractable = null;
            }
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt never shifts an entry that has not been visited yet; each entry
    /// gets a leave-range call outside world-space icon mode.
    /// </summary>
    public void RemoveAllInteractables()
    {
        if (nearbyInteractables != null)
        {
            for (int i = nearbyInteractables.Count - 1; i >= 0; i--)
            {
                if (Singleton<WorldspaceIconManager>.instance_Initialised && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons)
                {
                    Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(nearbyInteractables[i]);
                }

                nearbyInteractables.RemoveAt(i);
            }
        }
        if (Singleton<WorldspaceIconManager>.instance_Initialised && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceInteractIcons)
            closestInteractable = null;
    }

    // we need to align in case reference transform is specified
    private System.Collections.IEnumerator AlignForAnimation(bool secondaryInteract)
    {
        aligning = true;

        if (debug)
        {
            Debug.Log("Interact.AlignForAnimation(" + secondaryInteract.ToString() + ")");
        }

        // Get transform for player
        Vector3 startPosition = transform.position;
        float startRotation = transform.eulerAngles.y;

        float timer = 0;
        float f = timer;

        bool keepLerping = true;
        while (keepLerping && inUseInteractable != null && timer < inUseInteractable.lerpTime)
        {
            // Lerp from initial position to reference position
            timer = Mathf.Min(timer + Time.deltaTime, inUseInteractable.lerpTime);
            f = timer / inUseInteractable.lerpTime;

            keepLerping = false;
            if (inUseInteractable.requiresPosition && Vector3.Distance(transform.position, inUseInteractable.referenceTransform.position) > 0.1f)
            {
                keepLerping = true;
                transform.position = Vector3.Lerp(startPosition, inUseInteractable.referenceTransform.position, f);
            }
            if (inUseInteractable.requiresRotation && Mathf.Abs(transform.eulerAngles.y - inUseInteractable.referenceTransform.eulerAngles.y) > 0.1f)
            {
                keepLerping = true;
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startRotation, inUseInteractable.referenceTransform.eulerAngles.y, f), transform.eulerAngles.z);
            }
            if (inUseInteractable.requiresFacingTransform)
            {
                float angle = GetAngleBetweenForwardAndFacingTransform(transform, inUseInteractable.referenceTransform);

                if (angle > 0.1f)
                {
                    keepLerping = true;
                    float desiredRot = Quaternion.LookRotation(inUseInteractable.referenceTransform.position - transform.position).eulerAngles.y;
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.LerpAngle(startRotation, desiredRot, f), transform.eulerAngles.z);
                }
            }
            // Puts the player on the flat line from the reference point through the player's
            // current position, requiredDistance away from the reference. With the reference at
            // the origin, the player at (3,0,4) and requiredDistance 2, the direction is
            // (0.6,0,0.8) and desiredPos is (1.2,0,1.6).
            if (inUseInteractable.requiresDistance && Vector3.Distance(transform.position, inUseInteractable.referenceTransform.position) > 0.1f)
            {
                keepLerping = true;
                Vector3 direction = transform.position - inUseInteractable.referenceTransform.position;
                direction.y = 0.0f;
                Vector3 desiredPos = (direction.normalized * inUseInteractable.requiredDistance) + inUseInteractable.referenceTransform.position;

                transform.position = Vector3.Lerp(startPosition, desiredPos, f);

                if (debug)
                {
                    Debug.DrawLine(inUseInteractable.referenceTransform.position, desiredPos, Color.green, 0.5f);
                }
            }

            // One step per frame, paced by Time.deltaTime.
            yield return new WaitForEndOfFrame();
        }

        InteractionAligned(secondaryInteract);

        aligning = false;
        InteractionComplete();
    }


    /// <summary>
    /// Returns the unsigned 0..180 degree angle on the XZ plane between this object's forward and
    /// the direction to `to`. With no `to`, it uses a point one unit ahead of `from`, which gives 0
    /// when `from` is this transform.
    /// </summary>
    private float GetAngleBetweenForwardAndFacingTransform(Transform from, Transform to)
    {
        Vector2 vec2 = new Vector2(transform.forward.x, transform.forward.z);
        Vector3 toPosition = Vector3.zero;
        if(to != null)
            toPosition = to.position;
        else
            toPosition = from.TransformPoint(Vector3.forward);

        Vector3 vec = toPosition - from.position;

        Vector2 vec2B = new Vector2(vec.x, vec.z);

        return Vector2.Angle(vec2, vec2B);
    }

    /// <summary>
    /// Returns false without a movement component. The overloads cover three movement-mode enums
    /// and return true if any nearby entry accepts the mode, ignoring the angle flag.
    /// </summary>
    public bool HaveValidInteractable()
    {
        if (myPlayerMovement != null)
        {
            return HaveValidInteractable(myPlayerMovement.currentMovementMode);
        }
        return false;
    }
    public bool HaveValidInteractable(PlayerCharacter.MovementMode movementMode)
    {
        foreach (Interactable item in nearbyInteractables)
        {
            if (item.CanBeInteractedWith(movementMode))
            {
                return true;
            }
        }
        return false;
    }
    public bool HaveValidInteractable(PlayerMovement.MovementMode movementMode)
    {
        foreach (Interactable item in nearbyInteractables)
        {
            if (item.CanBeInteractedWith(movementMode))
            {
                return true;
            }
        }
        return false;
    }
    public bool HaveValidInteractable(PlayerMovement_Enum.MovementMode movementMode)
    {
        foreach (Interactable item in nearbyInteractables)
        {
            if (item.CanBeInteractedWith(movementMode))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike HaveValidInteractable, this also requires the facing-angle flag unless ignoreMaxAngle
    /// is set, and it uses the parameterless CanBeInteractedWith.
    /// </summary>
    public bool ReadyToUseAnInteractable()
    {
        return (closestInteractable != null && closestInteractable.CanBeInteractedWith() && (closestInteractable.withinPlayerMaxAngle || ignoreMaxAngle));
    }

    /// <summary>
    /// Waits until the key is released or the hold reaches longPressTime, then clears
    /// handlingLongPress before acting, so the alignment it starts can complete normally.
    /// </summary>
    private System.Collections.IEnumerator HandleLongPress(bool allowNormalPress)
    {
        handlingLongPress = true;
        // Yield until key is released
        // OR
        // Time.time - startPressTime >= longPressTime
        yield return new WaitUntil(() => Singleton<KeybindsManager>.instance.GetButtonUp(keyName) || Time.time - startPressTime >= longPressTime);
        handlingLongPress = false;

        if (IsLongPress())
        {
            StartCoroutine(AlignForAnimation(true));
        }
        else if (allowNormalPress)
        {
            StartCoroutine(AlignForAnimation(false));
        }
        else
        {
            // A short press on a LongPress-only target drops the interaction without calling
            // EndInteract or touching the animator.
            inUseInteractable = null;
            interacting = false;
        }
        handleLongPressCoroutine = null;
    }

    /// <summary>
    /// The extra false argument is passed to both the enter and leave calls for this target.
    /// </summary>
    public void AddWayglassInteractable(Interactable interact)
    {
        wayglassInteractable = interact;
        Singleton<WorldspaceIconManager>.instance.EnterInteractRange(interact, false);
    }
    public void RemoveWayglassInteractable()
    {
        Singleton<WorldspaceIconManager>.instance.LeaveInteractRange(wayglassInteractable, false);
        wayglassInteractable = null;
    }
}
