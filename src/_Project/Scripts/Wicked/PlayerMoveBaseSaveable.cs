/*
 * Saves and restores the player's state and reacts to SaveManager's checkpoint reset events while
 * subscribed between OnEnable and OnDisable. When a reset starts, it stops coroutines on the
 * player's movement, animation and ability components, disables most of them and clears the parent
 * constraint; when the reset finishes it re-enables them. SaveMe records active state, position,
 * rotation, camera angles, control path index and ability flags, and takes the pose and camera
 * from SaveManager's override transforms when those are set. LoadMe reads these back, moves the
 * rigidbody a frame later when it can, and resets movement, collider and animator state to
 * grounded walking.
 */
using CMSimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;

public class PlayerMoveBaseSaveable : Saveable 
{
	public PlayerMovement_Base thePlayer;
	public PlayerAnimation_Base thePlayerAnimation;
	public Wayglass theWayglass;
	public Slingshot theSlingshot;
	public Smell theSmell;
	public Interact theInteract;
	public MobilityAction theMobilityAction;
	public Group theGroupAbility;
    /// <summary>
    /// When a reset starts, this constraint loses all its sources and constraintActive is set
    /// false. When the reset finishes, only its enabled flag is turned back on, so constraintActive
    /// stays false and it has no sources as far as this class is concerned.
    /// </summary>
    public ParentConstraint theParentConstraint;

    /// <summary>
    /// Found with FindObjectOfType the first time LoadMe meets camera data, then reused.
    /// </summary>
    private CharacterCameraUtilities myCharacterCameraUtilities;
    
	public void OnEnable()
	{
		// Handlers are added here and removed in OnDisable, so an inactive saveable is not called
		// by the static reset events.
		SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
		SaveManager.checkPointReset += SaveManager_checkPointReset;
	}

    /// <summary>
    /// Re-enables only the components that were disabled at reset start. Wayglass, slingshot and
    /// group were only stopped, never disabled, so they are not touched here.
    /// </summary>
    private void SaveManager_checkPointReset()
    {
        // reenable player script
        if (thePlayer != null)
        {
            thePlayer.enabled = true;
        }

        // reenable player animation script
        if (thePlayerAnimation != null)
        {
            thePlayerAnimation.enabled = true;
        }

        // reenable smell
        if (theSmell != null)
        {
            theSmell.enabled = true;
        }

        // reenable Mobility Action
        if (theMobilityAction != null)
        {
            theMobilityAction.enabled = true;
        }

        // reenable interact
        if (theInteract != null)
        {
            theInteract.enabled = true;
        }

        // reenable parent constraint
        if (theParentConstraint != null)
        {
            theParentConstraint.enabled = true;
        }
    }

    /// <summary>
    /// Coroutines are stopped before each component is disabled, because disabling a component
    /// alone does not stop its coroutines.
    /// </summary>
    private void SaveManager_checkPointResetStarted()
	{
        // disable player
		if (thePlayer != null)
		{
			thePlayer.StopAndNullCoroutines();
			thePlayer.enabled = false;
		}

        // disable player animation
		if (thePlayerAnimation != null)
		{
			thePlayerAnimation.StopAllCoroutines();
			thePlayerAnimation.enabled = false;
		}

        // stop wayglass
		if (theWayglass != null)
		{
			theWayglass.StopAllCoroutines();
		}

        // stop slingshot
		if (theSlingshot != null)
		{
			theSlingshot.StopAllCoroutines();
		}

        // disable smell
		if (theSmell != null)
		{
			theSmell.StopAllCoroutines();
			theSmell.enabled = false;
		}

        // disable mobility action
        if (theMobilityAction != null)
		{
			theMobilityAction.StopAllCoroutines();
			theMobilityAction.enabled = false;
		}

        // disable interact
        if (theInteract != null)
		{
			theInteract.StopAllCoroutines();
			theInteract.enabled = false;
		}

        // stop group
		if (theGroupAbility != null)
		{
			theGroupAbility.StopAllCoroutines();
		}
        
        // disable parent constraint
        if(theParentConstraint != null)
        {
            // Sources are removed at index 0 until none remain, since each removal shifts the rest
            // down.
            while(theParentConstraint.sourceCount > 0)
            {
                theParentConstraint.RemoveSource(0);
            }

            theParentConstraint.constraintActive = false;
            theParentConstraint.enabled = false;
        }

    }

    public void OnDisable()
    {
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

	/// <summary>
	/// Only empty references are filled, from components on this same GameObject, so values set in
	/// the inspector are kept. The animation and parent constraint references are never looked up
	/// here.
	/// </summary>
	public override void Start()
	{
		base.Start();

		if (thePlayer == null)
		{
			thePlayer = GetComponent<PlayerMovement_Base>();
		}

		if (theWayglass == null)
		{
			theWayglass = GetComponent<Wayglass>();
		}

		if (theSlingshot == null)
		{
			theSlingshot = GetComponent<Slingshot>();
		}

		if (theSmell == null)
		{
			theSmell = GetComponent<Smell>();
		}

		if (theInteract == null)
		{
			theInteract = GetComponent<Interact>();
		}

		if (theMobilityAction == null)
		{
			theMobilityAction = GetComponent<MobilityAction>();
		}

		if (theGroupAbility == null)
		{
			theGroupAbility = GetComponent<Group>();
		}
	}

	public override JSONClass SaveMe()
	{
		// Falls back to the player registered with PlayerManager when no movement component was
		// assigned or found in Start.
		if (thePlayer == null)
		{
			thePlayer = Singleton<PlayerManager>.instance.playerMovement;
		}
        
		JSONClass jsonClass = base.SaveMe();

		if (thePlayer != null)
		{
			try
			{
                
                // Active state uses "t" and "f" rather than the "tr" and "fa" used by the other
                // flags, and LoadMe compares against the same strings.
                jsonClass["GOActive"] = (thePlayer.gameObject.activeSelf == true) ? "t" : "f";

                // With the override set, the pose comes from SaveManager's playerPosition
                // transform and only its y angle is written, as a single number. Otherwise all
                // three angles are joined like the position. LoadMe tells the two apart by
                // counting parts.
                if (Singleton<SaveManager>.instance != null && Singleton<SaveManager>.instance.overridePlayerPosition && Singleton<SaveManager>.instance.playerPosition != null)
                {
                	jsonClass["position"] = Singleton<SaveManager>.instance.playerPosition.transform.position.x + ":" + Singleton<SaveManager>.instance.playerPosition.transform.position.y + ":" + Singleton<SaveManager>.instance.playerPosition.transform.position.z;
                    jsonClass["rotation"] = Singleton<SaveManager>.instance.playerPosition.transform.localEulerAngles.y.ToString();
                }
                else
                {
                    // Position is saved in world space, and LoadMe unparents this object and
                    // applies it as a world position.
                    jsonClass["position"] = thePlayer.transform.position.x + ":" + thePlayer.transform.position.y + ":" + thePlayer.transform.position.z;
                    jsonClass["rotation"] = thePlayer.transform.localEulerAngles.x + ":" + thePlayer.transform.localEulerAngles.y + ":" + thePlayer.transform.localEulerAngles.z;
                }

                if(Singleton<SaveManager>.instance != null && Singleton<SaveManager>.instance.overrideCameraOrientation && Singleton<SaveManager>.instance.cameraOrientation != null)
                {
                    jsonClass["cameraX"] = Singleton<SaveManager>.instance.cameraOrientation.rotation.eulerAngles.x.ToString();
                    jsonClass["cameraY"] = Singleton<SaveManager>.instance.cameraOrientation.rotation.eulerAngles.y.ToString();
                }
                else
                {
                    // Empty camera strings make LoadMe leave the camera orientation unchanged,
                    // because it applies camera data only when cameraX is non-empty.
                    jsonClass["cameraX"] = "";
                    jsonClass["cameraY"] = "";
                }
                
                // This is an index into PlayerMovementControlPathManager's list; LoadMe treats a
                // negative value as no control path.
                jsonClass["controlPathIDX"] = thePlayer.GetControlPathManagerIndex().ToString();

				if (theWayglass != null)
				{
					if (theWayglass.enabled)
					{
						jsonClass["spyglassEnabled"] = "tr";
					}
					else
					{
						jsonClass["spyglassEnabled"] = "fa";
					}

					if(theWayglass.disableWayglassGUI)
                    {
						jsonClass["disableWayglassGUI"] = "tr";
                    }
                    else
                    {
                        jsonClass["disableWayglassGUI"] = "fa";
                    }
				}

				if (theSlingshot != null)
				{
					if (theSlingshot.enabled)
					{
						jsonClass["slingshotEnabled"] = "tr";
					}
					else
					{
						jsonClass["slingshotEnabled"] = "fa";
					}
				}

				if (theGroupAbility != null)
				{
					if (theGroupAbility.enabled)
					{
						jsonClass["groupEnabled"] = "tr";
					}
					else
					{
						jsonClass["groupEnabled"] = "fa";
					}
				}

                if(thePlayer.toggleSneak)
                {
                    jsonClass["toggleSneak"] = "tr";
                }
                else
                {
                    jsonClass["toggleSneak"] = "fa";
                }
                
                if(thePlayer.forceSneak)
                {
                    jsonClass["forceSneak"] = "tr";
                }
                else
                {
                    jsonClass["forceSneak"] = "fa";
                }
            }
			catch (System.Exception e)
			{
				throw e;
			}
		}

		return jsonClass;
	}

	public override void LoadMe(JSONNode loadedData)
	{
		base.LoadMe(loadedData);

		if (thePlayer != null)
		{
			try
			{
				// Everything below runs only for a record whose uniqueId matches this component.
				if ((string)loadedData["uniqueId"] == uniqueId)
				{
					transform.SetParent(null);

                    // Any value other than "t" deactivates the player's GameObject.
                    thePlayer.gameObject.SetActive((loadedData["GOActive"].Value == "t") ? true : false);

					Vector3 position = Vector3.zero;

                    // if we have position data
                    string[] posStr = ((string)loadedData["position"]).Split(':');

                    // With fewer than three parts the player is moved to the world origin rather
                    // than left in place.
                    if (posStr.Length > 2)
                    {
                        position.x = float.Parse(posStr[0]);
                        position.y = float.Parse(posStr[1]);
                        position.z = float.Parse(posStr[2]);
                    }

                    // Stopped before the move so that no running player coroutine continues after
                    // the player is placed.
                    thePlayer.StopAllCoroutines();
                    thePlayer.ResetMyTrigger();

                    // use coroutine just in case there has been a transform change this frame and it may have not updated to the rigidbody yet
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(MovePlayerRigidbodyCoroutine(position));
                    }
                    else
                    {
                        // An inactive object cannot start coroutines, so here the move is applied
                        // immediately instead.
                        MovePlayerRigidbody(position);
                    }
                    
					position = Vector3.zero;

                    // if we have rotation data
                    string[] rotStr = loadedData["rotation"].Value.Split(':');
                    // Three parts mean a full x:y:z string, and the middle one is used. Otherwise
                    // the whole value is read as the single y angle from SaveMe's override branch.
                    // Only yaw is restored: "10:90:0" sets the angles to (0, 90, 0).
                    position.y = (rotStr.Length > 2) ? float.Parse(rotStr[1]) : loadedData["rotation"].AsFloat;

					// move to the save position
					thePlayer.transform.localEulerAngles = position;
                    
                    // if we have camera data
                    if(loadedData["cameraX"] != null && !string.IsNullOrEmpty(loadedData["cameraX"].Value))
                    {
                        if(myCharacterCameraUtilities == null)
                        {
                            myCharacterCameraUtilities = FindObjectOfType<CharacterCameraUtilities>();
                        }

                        if(myCharacterCameraUtilities != null)
                        {
                            myCharacterCameraUtilities.SetOrientation(loadedData["cameraX"].AsFloat, loadedData["cameraY"].AsFloat);
                        }
                    }
                    
                    int loadedPathIndex = loadedData["controlPathIDX"].AsInt;
                    Debug.Log("PlayerMovement's ControlPath's index is: " + loadedPathIndex);

                    // Zero or above selects a path from PlayerMovementControlPathManager's list; a
                    // negative index clears the player's control path.
                    if (loadedPathIndex >= 0)
                    {
                        Debug.Log("Setting PlayerMovement's ControlPath based on manager's list.");
                        thePlayer.SetControlPath(Singleton<PlayerMovementControlPathManager>.instance.GetControlPathWithIndex(loadedPathIndex));
                    }
                    else
                    {
                        Debug.Log("Unsetting PlayerMovement's ControlPath.");
                        thePlayer.ForceUnsetControlPath();
                    }

                    // Movement state is forced back to plain walking and clears jump, ladder,
                    // sidle and balance state. toggleSneak is cleared here and then set again from
                    // the record below.
                    thePlayer.currentMovementMode = PlayerMovement_Enum.MovementMode.Walking;
                    thePlayer.turnSpeed = 350f;

                    thePlayer.toggleSneak = false;
                    thePlayer.leftGround = false;
					thePlayer.isJumping = false;
                    // A fresh list drops any balance triggers the player was inside before the
                    // load.
                    thePlayer.currentBalanceTriggers = new List<Collider>();
					thePlayer.ExitSidleArea();
					thePlayer.onLadder = false;
					thePlayer.myPlayerAnimation.useLadderIK = false;
					thePlayer.currentLadderRungIndex = 0;
					thePlayer.currentLadder = null;
                    thePlayer.timeInAir = 0f;
                    thePlayer.forceSneak = (loadedData["forceSneak"].Value == "tr") ? true : false;
                    thePlayer.toggleSneak = (loadedData["toggleSneak"].Value == "tr") ? true : false;

                    // fail safe
                    Singleton<ControlManager>.instance.ForceEnableAllPlayerControls();

                    // The rigidbody keeps gravity, loses its velocity and has all rotation frozen,
                    // to match the grounded walking state set above.
                    if (thePlayer.myRB != null)
                    {
					    thePlayer.myRB.useGravity = true;
					    thePlayer.myRB.velocity = Vector3.zero;
					    thePlayer.myRB.constraints = RigidbodyConstraints.FreezeRotation;
                    }

                    // fail safe
                    thePlayer.SetColliderEnabledState(true); // true enables the big collider, false enables the small collider
                    thePlayer.SetColliderTriggerState(false); // false means collider is not set as trigger
                    
					// reset player animator params
					if (thePlayer.myPlayerAnimation != null && thePlayer.myPlayerAnimation.myAnimator != null)
					{
						thePlayer.myPlayerAnimation.StopAllCoroutines();
						thePlayer.myPlayerAnimation.ResetKinematicState();
						thePlayer.myPlayerAnimation.myAnimator.SetFloat("Forward", 0f);
						thePlayer.myPlayerAnimation.myAnimator.SetFloat("Turn", 0f);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("IsGrounded", true);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Scurry", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Sneak", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Smelling", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Pushing", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("OnZipline", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("InSqueezehole", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("LedgeHang", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("LedgeSidle", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Crank", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("InBarrel", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("OnBalance", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("AtLedge", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("Talking", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("IsClimbing", false);
						thePlayer.myPlayerAnimation.myAnimator.SetBool("OnLadder", false);
                        thePlayer.myPlayerAnimation.applyRootMotion = false;
                        thePlayer.myPlayerAnimation.Reset();
					}

					// Each ability is stopped and switched out of its active mode before its
					// enabled flag is restored; any value other than "tr" leaves it disabled.
					if (theWayglass != null)
					{
						theWayglass.StopAllCoroutines();
                        theWayglass.SwitchMode(false, false);
						theWayglass.enabled = (loadedData["spyglassEnabled"].Value == "tr") ? true : false;
                        theWayglass.disableWayglassGUI = (loadedData["disableWayglassGUI"].Value == "tr") ? true : false;
                    }

					if (theSlingshot != null)
					{
						theSlingshot.StopAllCoroutines();
						theSlingshot.SwitchMode(false);
						theSlingshot.enabled = (loadedData["slingshotEnabled"].Value == "tr") ? true : false;
					}

					if (theSmell != null)
					{
						theSmell.StopAllCoroutines();
						theSmell.StopSmelling();
					}

					if (theInteract != null)
					{
						theInteract.StopAllCoroutines();
						theInteract.RemoveAllInteractables();
					}

					if (theMobilityAction != null)
					{
						theMobilityAction.StopAllCoroutines();
						theMobilityAction.RemoveAllMobilitySpots();
						theMobilityAction.ResetMobilitySpot();
						theMobilityAction.mobilityActionEnabled = true;
						theMobilityAction.myHeadPoint.GetComponent<Collider>().enabled = true;
					}

					// Group changes only when the record holds its flag, because SaveMe writes
					// that flag only when a Group component exists.
					if (theGroupAbility != null && loadedData["groupEnabled"] != null)
					{
						theGroupAbility.StopAllCoroutines();
						theGroupAbility.enabled = (loadedData["groupEnabled"].Value == "tr") ? true : false;
					}
				}
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}
	}

    /// <summary>
    /// The coroutine runs on this component, so deactivating this object before the next frame
    /// cancels the pending move.
    /// </summary>
    IEnumerator MovePlayerRigidbodyCoroutine(Vector3 targetPosition)
    {
        yield return null;

        MovePlayerRigidbody(targetPosition);

        yield return null;
    }

    /// <summary>
    /// Sets both the rigidbody position and the transform so the two agree right away; without a
    /// rigidbody only the transform moves.
    /// </summary>
    void MovePlayerRigidbody(Vector3 targetPosition)
    {
        if (thePlayer != null && thePlayer.myRB != null)
        {
            thePlayer.myRB.position = targetPosition;
            transform.position = targetPosition;
        }
        else
        {
            transform.position = targetPosition;
        }
    }
}
