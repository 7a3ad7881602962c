/*
 * Base component for things the player can interact with. It decides when an interaction fires: on
 * trigger entry, on the Start, OnEnable or OnDisable callbacks, or when outside code calls
 * Interact. Trigger entry and exit register and unregister this object with the player's Interact
 * component, which is cached in playerInteract. Interact checks CanBeInteractedWith and dispatches
 * to Interacted_Normal, Interacted_Sneaking, Interacted_Dashing or Interacted_Generic by movement
 * mode. It then counts down numInteractions and plays genericSound. Subclasses usually override
 * only Interacted_Generic, because the mode-specific handlers forward to it.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Interactable : MonoBehaviour
{
    [Header("Interaction Info")]
		public int numInteractions = -1;
    [Tooltip("Can only interact with objects if facing within this angle.")]
    public float maxInteractAngle = 90;

    [Header("Valid Movement States")]
    public bool usableWhileNormal = true;
    public bool usableWhileSneaking = true;
    public bool usableWhileDashing = true;

    public bool debug = false;
    [Tooltip("If marked true, requires player to be in active sense mode to interact")]
    public bool requireActiveSense = false;
    /// <summary>
    /// Every entry must evaluate true through LevelManager.EvaluateLevelFlagRequirement before an
    /// interaction is allowed.
    /// </summary>
    public List<FlagRequierment> requiredFlags;

    public enum InteractableType
    {
        Press,
        PressAndRelease,
        OnTriggerEnter,
        OnStart,
        OnEnable,
        OnDisable,
        LongPress,
        PressAndLongPress
    }
    
    /// <summary>
    /// Within this class only OnTriggerEnter, OnStart, OnEnable and OnDisable fire Interact
    /// themselves. Any type other than OnTriggerEnter registers with the player's Interact
    /// component on trigger entry instead of firing immediately.
    /// </summary>
    public InteractableType myType = InteractableType.Press;

    [Tooltip("Set this bool on the animator to true\nSet to 'None' to not use the generic interact animation")]
    public string animationValue;    // Bool to set true on player animator when interacting

    [TextArea(1,3)]
    public string myDisplayMessage;
    
    /// <summary>
    /// Set to the caller of every interaction that passes the checks, before any handler runs, so
    /// handlers can read it.
    /// </summary>
    public GameObject lastCaller;

    [Header("Interaction Indication Info")]
    public bool useWorldspaceOffset = true;
    public Vector3 iconPositionOffset = new Vector3(0f,1.0f,0f);
    public Transform iconPositionTransform;
    public Sprite overrideInteractIconSprite;
    public bool hideInteractionIcon = false;
    [HideInInspector]
    public MeshFilter[] highlightMeshes;
    [HideInInspector]
    public MeshRenderer[] highlightRenderers; // Deprecated
    public Renderer[] myRenderers;

    [Header("Alignment Info")]
		public Transform referenceTransform;
    public float lerpTime;
    public bool requiresPosition;
    public bool requiresRotation;
    public bool requiresFacingTransform;
    public bool requiresDistance;
    public float requiredDistance;

    [Header("Status Tracking Variables")]
    public Interact playerInteract;
    /// <summary>
    /// Reset to false on disable; nothing else in this class writes it.
    /// </summary>
    public bool withinPlayerMaxAngle = false;

    [Header("Audio")]
    [SoundGroup]
    public string genericSound; // What sound to play when interacted with


    protected virtual void OnEnable()
    {
        // Backwards compatibility for new renderer array variable
        if (myRenderers == null)
        {
            myRenderers = new Renderer[0];
        }

        // If highlightRenderers holds more entries than myRenderers, myRenderers is replaced by
        // that same array. For example, 0 entries against 3 highlight renderers leaves myRenderers
        // holding the 3 highlight renderers.
        if (highlightRenderers == null)
        {
            // No action needed
        }
        else if (highlightRenderers.Length > myRenderers.Length)
        {
            myRenderers = highlightRenderers;
        }

		// Self-interaction uses this object as the caller, so unless it is tagged Player it goes
		// straight to Interacted_Generic. It still passes through CanBeInteractedWith, so flags
		// and the use count apply.
		if (myType == InteractableType.OnEnable)
		{
			Interact(gameObject);
		}
    }

    protected virtual void OnDisable()
    {
        // Unregisters from the player and from the worldspace icon manager so a disabled object is
        // not left listed as in range. The manager is only called when it reports that it is
        // initialised and that world-space icons are on.
        if (playerInteract != null) { playerInteract.RemoveInteractable(this); }
        if (WorldspaceIconManager.instance_Initialised && WorldspaceIconManager.instance.useWorldSpaceInteractIcons)
        {
            WorldspaceIconManager.instance.LeaveInteractRange(this);
        }
        

		if (myType == InteractableType.OnDisable)
		{
			Interact(gameObject);
		}

        // Reset last; after a re-enable, the player is found again only on a new trigger entry.
        playerInteract = null;
        withinPlayerMaxAngle = false;
    }

    protected virtual void Start()
    {
		if (myType == InteractableType.OnStart)
		{
			Interact(gameObject);
		}
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (debug) { Debug.Log("Interactable trigger entered by object \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject); }

        // Only objects tagged Player count; other colliders only produce the debug log.
        if (other.gameObject.tag == "Player")
        {
            // The OnTriggerEnter type fires immediately with the player as caller and is never
            // added to the player's interactable list.
            if (myType == InteractableType.OnTriggerEnter)
            {
                Interact(other.gameObject);
            }
            else
            {
                // The Interact component is looked up once and cached until exit. If the player
                // has none, nothing is registered.
                if (playerInteract == null)
                {
                    playerInteract = other.GetComponent(typeof(Interact)) as Interact;
                }
                if (playerInteract != null)
                {
                    playerInteract.AddInteractable(this);
                }
            }
        }
    }

    protected virtual void OnTriggerExit(Collider other)
    {
        if (debug) { Debug.Log("Interactable trigger exited by object \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject); }

        if (other.gameObject.tag == "Player")
        {
            // The OnTriggerEnter type was never registered, so there is nothing to remove.
            if (myType != InteractableType.OnTriggerEnter)
            {
                if (playerInteract == null)
                {
                    playerInteract = other.GetComponent(typeof(Interact)) as Interact;
                }
                if (playerInteract != null)
                {
                    playerInteract.RemoveInteractable(this);
                }
            }
            // Cleared for every type so the next entry looks the component up again.
            playerInteract = null;
        }
    }

	/// <summary>
	/// Shorthand for a primary, non-forced interaction.
	/// </summary>
	public void Interact(GameObject callerObject)
	{
        Interact(callerObject, false);
    }

    public void Interact(GameObject callerObject, bool secondaryInteract)
    {
        Interact(callerObject, secondaryInteract, false);
    }
    /// <summary>
    /// force skips CanBeInteractedWith entirely, so flags, the use count, active sense and the
    /// enabled state are ignored; a positive count is still decremented.
    /// </summary>
    public void Interact(GameObject callerObject, bool secondaryInteract, bool force)
    {
        if (debug) { Debug.Log("Interactable.Interact()", this); }

        if (force || CanBeInteractedWith())
        {
            lastCaller = callerObject;

            // Player callers are dispatched by movement mode. PlayerMovement_Base is tried first,
            // and PlayerMovement only if that component is missing.
            if (callerObject.tag == "Player")
            {
                PlayerMovement_Base characterController = callerObject.GetComponent(typeof(PlayerMovement_Base)) as PlayerMovement_Base;
                if (characterController != null)
                {
                    // A mode whose usableWhile flag is off calls no handler, yet the code after
                    // the switch still decrements numInteractions and plays genericSound.
                    // PlayerMovement_Enum modes not listed here go to Interacted_Generic.
                    switch (characterController.currentMovementMode)
                    {
                        case (PlayerMovement_Enum.MovementMode.Walking):
                            if (usableWhileNormal)
                            {
                                Interacted_Normal(callerObject, secondaryInteract);
                                    break;
                            }
                            else { break; }
                        case (PlayerMovement_Enum.MovementMode.Sneaking):
                            if (usableWhileSneaking)
                            {
                                Interacted_Sneaking(callerObject, secondaryInteract);
                                    break;
                            }
                            else { break; }
                        case (PlayerMovement_Enum.MovementMode.Scurrying):
                            if (usableWhileDashing)
                            {
                                Interacted_Dashing(callerObject, secondaryInteract);
                                    break;
                            }
                            else { break; }
                        default:
                            Interacted_Generic(callerObject, secondaryInteract);
                            break;
                    }
                }
                else
                {
                    PlayerMovement pc = callerObject.GetComponent(typeof(PlayerMovement)) as PlayerMovement;
                    if (pc != null)
                    {
                        // In this branch, unlisted PlayerMovement modes call no handler. A player
                        // with neither movement component also reaches no handler.
                        switch (pc.currentMovementMode)
                        {
                            case (PlayerMovement.MovementMode.Normal):
                                if (usableWhileNormal)
                                {
                                    Interacted_Normal(callerObject, secondaryInteract);
                                        break;
                                }
                                else { break; }
                            case (PlayerMovement.MovementMode.Sneak):
                                if (usableWhileSneaking)
                                {
                                    Interacted_Sneaking(callerObject, secondaryInteract);
                                        break;
                                }
                                else { break; }
                            case (PlayerMovement.MovementMode.Scurry):
                                if (usableWhileDashing)
                                {
                                    Interacted_Dashing(callerObject, secondaryInteract);
                                        break;
                                }
                                else { break; }
                            default:
                                break;
                        }
                    }
                }
            }
            else
            {
                // Non-player callers, including self-calls from Start, OnEnable and OnDisable,
                // skip the movement-mode checks.
                Interacted_Generic(callerObject, secondaryInteract);
            }

            // For example, numInteractions 1 becomes 0 here, the player's list drops this object,
            // and the next CanBeInteractedWith returns false. Negative values are left untouched.
            if (numInteractions > 0) { numInteractions--; }
            if (numInteractions == 0)
            {
                if (playerInteract != null) { playerInteract.RemoveInteractable(this); }
            }

            if (genericSound != "[None]") { MasterAudio.PlaySound3DAtTransformAndForget(genericSound, transform); }
        }
    }

    /// <summary>
    /// The default handler only logs; subclasses override it to do the actual work.
    /// </summary>
    protected virtual void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("Interactable.Interacted_Generic()", this); }
    }

    /// <summary>
    /// Each mode-specific handler forwards to Interacted_Generic unless a subclass overrides it.
    /// </summary>
    protected virtual void Interacted_Normal(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("Interactable.Interacted_Normal()", this); }
        Interacted_Generic(callerObject, secondaryInteract);
    }

    protected virtual void Interacted_Sneaking(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("Interactable.Interacted_Sneaking()", this); }
        Interacted_Generic(callerObject, secondaryInteract);
    }

    protected virtual void Interacted_Dashing(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) { Debug.Log("Interactable.Interacted_Dashing()", this); }
        Interacted_Generic(callerObject, secondaryInteract);
    }

    

	/// <summary>
	/// Empty by default; subclasses can override it.
	/// </summary>
	public virtual void EndInteract()
	{

	}

    #region CanBeInteracted Functions

    /// <summary>
    /// The checks run in order: uses left, active sense, level flags, then the component's enabled
    /// state. The first failing check returns false.
    /// </summary>
    public virtual bool CanBeInteractedWith()
    {

        if (numInteractions == 0) return false;

        // Active sense requires ScentManager's currentSmellLevel to equal 2. When no ScentManager
        // instance exists, the requirement is skipped.
        if (requireActiveSense && ScentManager.instance != null && ScentManager.instance.currentSmellLevel != 2) return false;

        foreach (var flagReq in requiredFlags)
        {
	        var eval = LevelManager.instance.EvaluateLevelFlagRequirement(flagReq);
	        if (!eval) return false;
        }


        return enabled;
    }

    /// <summary>
    /// Each overload applies the general check, then maps its movement enum to the matching
    /// usableWhile flag. Any other enum value returns false.
    /// </summary>
    public virtual bool CanBeInteractedWith(PlayerCharacter.MovementMode movementMode)
    {
        if (CanBeInteractedWith())
        {
            switch (movementMode)
            {
                case (PlayerCharacter.MovementMode.Normal):
                    return usableWhileNormal;

                case (PlayerCharacter.MovementMode.Sneaking):
                    return usableWhileSneaking;

                case (PlayerCharacter.MovementMode.Dashing):
                    return usableWhileDashing;

                default:
                    return false;
            }

        }
        return false;
    }
    
    public virtual bool CanBeInteractedWith(PlayerMovement.MovementMode movementMode)
    {
        if (CanBeInteractedWith())
        {
            switch (movementMode)
            {
                case (PlayerMovement.MovementMode.Normal):
                    return usableWhileNormal;

                case (PlayerMovement.MovementMode.Sneak):
                    return usableWhileSneaking;

                case (PlayerMovement.MovementMode.Scurry):
                    return usableWhileDashing;

                default:
                    return false;
            }

        }
        return false;
    }

    public virtual bool CanBeInteractedWith(PlayerMovement_Enum.MovementMode movementMode)
    {
        if (CanBeInteractedWith())
        {
            switch (movementMode)
            {
                case (PlayerMovement_Enum.MovementMode.Walking):
                    return usableWhileNormal;

                case (PlayerMovement_Enum.MovementMode.Sneaking):
                    return usableWhileSneaking;

                case (PlayerMovement_Enum.MovementMode.Scurrying):
                    return usableWhileDashing;

                default:
                    return false;
            }

        }
        return false;
    }



    /// <summary>
    /// Movement mode is not considered here, only the general check and hideInteractionIcon.
    /// </summary>
    public virtual bool ShowInteractIcon()
    {
        return CanBeInteractedWith() && !hideInteractionIcon;
    }

    #endregion
}
