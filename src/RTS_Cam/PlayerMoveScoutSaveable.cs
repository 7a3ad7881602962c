/*
 * Saves and restores the scout player: position, facing yaw, camera angles, control path index,
 * the enabled state of the wayglass, slingshot and group ability, and the sneak flags. Checkpoint
 * resets arrive as two SaveManager events, subscribed only while this component is enabled. The
 * start event stops coroutines, disables movement, animation, smell, mobility and interaction, and
 * strips the parent constraint; the finish event re-enables those components. LoadMe reads the
 * saved fields, snaps the position to the floor and moves the rigidbody, one frame later when the
 * object is active. It then forces movement, physics, animator and abilities back to a neutral
 * walking state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.Animations;

public class PlayerMoveScoutSaveable : Saveable
{
	/// <summary>
	/// Each reference may be set in the inspector; Start fills most that are left empty from
	/// components on this object, and SaveMe and LoadMe add fallbacks for the movement and
	/// animation.
	/// </summary>
	public PlayerMovement_Scout thePlayer;
	public PlayerAnimation_Scout thePlayerAnimation;
	public Wayglass theWayglass;
	public Slingshot theSlingshot;
	public Smell theSmell;
	public Interact theInteract;
	public MobilityAction theMobilityAction;
	public Group theGroupAbility;
	public ParentConstraint theParentConstraint;

	/// <summary>
	/// Found lazily in LoadMe by a scene-wide search, then cached for later loads.
	/// </summary>
	private CharacterCameraUtilities myCharacterCameraUtilities;

	/// <summary>
	/// Paired with OnDisable so the handlers are attached only while enabled and are not added
	/// twice across enable cycles.
	/// </summary>
	public void OnEnable()
	{
		SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
		SaveManager.checkPointReset += SaveManager_checkPointReset;
	}

	/// <summary>
	/// Re-enables only what the reset-start handler disabled; the wayglass, slingshot and group
	/// ability were stopped there but never disabled, so they are not touched here.
	/// </summary>
	private void SaveManager_checkPointReset()
	{
		if (thePlayer != null)
		{
			thePlayer.enabled = true;
		}
		if (thePlayerAnimation != null)
		{
			thePlayerAnimation.enabled = true;
		}
		if (theSmell != null)
		{
			theSmell.enabled = true;
		}
		if (theMobilityAction != null)
		{
			theMobilityAction.enabled = true;
		}
		if (theInteract != null)
		{
			theInteract.enabled = true;
		}
		if (theParentConstraint != null)
		{
			theParentConstraint.enabled = true;
		}
	}

	/// <summary>
	/// Halts everything that could move or animate the player while a checkpoint reset runs; each
	/// reference is null-checked because Start's lookups may find nothing.
	/// </summary>
	private void SaveManager_checkPointResetStarted()
	{
		if (thePlayer != null)
		{
			thePlayer.StopAndNullCoroutines();
			thePlayer.ResetSqueezeHoleMobilityIcons();
			thePlayer.enabled = false; //Kill movement
		}

		if (thePlayerAnimation != null)
		{
			thePlayerAnimation.StopAllCoroutines();
			thePlayerAnimation.enabled = false; //Kill animations
		}

		if (theWayglass != null)
		{
			theWayglass.StopAllCoroutines();
		}

		if (theSlingshot != null)
		{
			theSlingshot.StopAllCoroutines();
		}

		if (theSmell != null)
		{
			theSmell.StopAllCoroutines();
			theSmell.enabled = false;
		}

		if (theMobilityAction != null)
		{
			theMobilityAction.StopAllCoroutines();
			theMobilityAction.enabled = false;
		}

		if (theInteract != null)
		{
			theInteract.StopAllCoroutines();
			theInteract.enabled = false;
		}

		if (theGroupAbility != null)
		{
			theGroupAbility.StopAllCoroutines();
		}
		
		if (theParentConstraint != null)
		{
			// Removes from index 0 until none remain, since each removal shifts the rest down;
			// e.g. three sources take three removals.
			while(theParentConstraint.sourceCount > 0)
            {
				theParentConstraint.RemoveSource(0);
            }

			// With no sources and the constraint inactive, nothing pulls the transform toward an
			// old parent while LoadMe repositions it.
			theParentConstraint.constraintActive = false;
			theParentConstraint.enabled = false;
		}
	}
	
	public void OnDisable()
	{
		SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
		SaveManager.checkPointReset -= SaveManager_checkPointReset;
	}
	
	public override void Start()
	{
		base.Start();
		// Inspector assignments win; GetComponent only searches this same game object.
		if (thePlayer == null)
		{
			thePlayer = GetComponent<PlayerMovement_Scout>();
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
		if (theParentConstraint == null)
        {
			theParentConstraint = GetComponent<ParentConstraint>();
        }
	}
	
	public override JSONClass SaveMe()
	{
		// When no movement component was found, the player manager's movement is used if it is a
		// scout; otherwise only the base fields are saved.
		if (thePlayer == null)
		{
			thePlayer = Singleton<PlayerManager>.instance.playerMovement as PlayerMovement_Scout;
		}
		JSONClass jsonclass = base.SaveMe();
		if (thePlayer != null)
		{
			try
			{
				jsonclass["GOActive"] = ((thePlayer.gameObject.activeSelf) ? "t" : "f");
				// When SaveManager asks for an override and supplies a marker, the marker's
				// position and yaw are saved instead of the player's own.
				if (Singleton<SaveManager>.instance != null && Singleton<SaveManager>.instance.overridePlayerPosition && Singleton<SaveManager>.instance.playerPosition != null)
				{
					// Default float formatting gives strings such as 1.5:0:-2, which LoadMe splits
					// on ':'.
					jsonclass["position"] = Singleton<SaveManager>.instance.playerPosition.transform.position.x + ":" + Singleton<SaveManager>.instance.playerPosition.transform.position.y + ":" + Singleton<SaveManager>.instance.playerPosition.transform.position.z;
					jsonclass["rotation"] = Singleton<SaveManager>.instance.playerPosition.transform.eulerAngles.y.ToString();
				}
				else
				{
					jsonclass["position"] = thePlayer.transform.position.x + ":" + thePlayer.transform.position.y + ":" + thePlayer.transform.position.z;
					// Only the y euler angle is stored; pitch and roll are not saved.
					jsonclass["rotation"] = thePlayer.transform.eulerAngles.y.ToString();
				}

				if (Singleton<SaveManager>.instance != null && Singleton<SaveManager>.instance.overrideCameraOrientation && Singleton<SaveManager>.instance.cameraOrientation != null)
                {
					jsonclass["cameraX"] = Singleton<SaveManager>.instance.cameraOrientation.rotation.eulerAngles.x.ToString();
					jsonclass["cameraY"] = Singleton<SaveManager>.instance.cameraOrientation.rotation.eulerAngles.y.ToString();
				}
				else
                {
					// Empty strings mean no camera override, and LoadMe then leaves the camera
					// orientation alone.
					jsonclass["cameraX"] = "";
					jsonclass["cameraY"] = "";
				}

				// LoadMe treats any negative index as no control path.
				jsonclass["controlPathIDX"] = thePlayer.GetControlPathManagerIndex().ToString();
				
				if (theWayglass != null)
				{
					if (theWayglass.enabled)
					{
						// These flags use "tr" and "fa", unlike the "t" and "f" of GOActive, and
						// LoadMe compares each key against its own pair.
						jsonclass["spyglassEnabled"] = "tr";
					}
					else
					{
						jsonclass["spyglassEnabled"] = "fa";
					}

					if (theWayglass.disableWayglassGUI)
                    {
						jsonclass["disableWayglassGUI"] = "tr";
					}
					else
                    {
						jsonclass["disableWayglassGUI"] = "fa";
					}
				}
				if (theSlingshot != null)
				{
					if (theSlingshot.enabled)
					{
						jsonclass["slingshotEnabled"] = "tr";
					}
					else
					{
						jsonclass["slingshotEnabled"] = "fa";
					}
				}
				if (theGroupAbility != null)
				{
					if (theGroupAbility.enabled)
					{
						jsonclass["groupEnabled"] = "tr";
					}
					else
					{
						jsonclass["groupEnabled"] = "fa";
					}
				}

				if (thePlayer.toggleSneak)
				{
					jsonclass["toggleSneak"] = "tr";
				}
				else
				{
					jsonclass["toggleSneak"] = "fa";
				}

				if (thePlayer.forceSneak)
				{
					jsonclass["forceSneak"] = "tr";
				}
				else
				{
					jsonclass["forceSneak"] = "fa";
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		return jsonclass;
	}

	public override void LoadMe(JSONNode loadedData)
	{
		// The base load runs whatever the uniqueId; everything scout-specific below applies only
		// on a match.
		base.LoadMe(loadedData);
		if (thePlayer != null)
		{
			try
			{
				if ((string)loadedData["uniqueId"] == uniqueId)
				{
					// Detached from any parent so the restored world position is not carried along
					// by a parent afterwards.
					transform.SetParent(null);
					thePlayer.gameObject.SetActive(loadedData["GOActive"].Value == "t");
					Vector3 position = Vector3.zero;
					string[] positionParts = ((string)loadedData["position"]).Split(new char[]
					{
						':'
					});

					// Fewer than three parts leave the position at the origin, e.g. "4:2" restores
					// (0,0,0).
					if (positionParts.Length > 2)
					{
						position.x = float.Parse(positionParts[0]);
						position.y = float.Parse(positionParts[1]);
						position.z = float.Parse(positionParts[2]);
					}

					// Coroutines, trigger state and movement are stopped before the move so
					// nothing started before the load keeps pushing the player.
					thePlayer.StopAllCoroutines();

					thePlayer.ResetMyTrigger();

					thePlayer.StopMovement();

					//Raycast to get floor position
					RaycastHit hit;
					// Casts down at most 1 unit against the ground mask, ignoring triggers; e.g. a
					// saved y of 2.4 over a floor at 2.0 becomes 2.0, while a floor more than 1
					// unit below keeps the saved point.
					if (Physics.Raycast(new Ray(position, Vector3.down), out hit, 1, thePlayer.groundCheckMask, QueryTriggerInteraction.Ignore))
                    {
						position = hit.point;
					}

					
					// Coroutines cannot start on an inactive object, so an inactive player is
					// moved at once; an active one is moved a frame later.
					if (gameObject.activeInHierarchy)
					{
						StartCoroutine(MovePlayerRigidbodyCoroutine(position, loadedData["rotation"].AsFloat));
					}
					else
					{
						MovePlayerRigidbody(position, loadedData["rotation"].AsFloat);
					}

					// Camera angles are restored only when the override branch of SaveMe wrote a
					// non-empty cameraX.
					if(loadedData["cameraX"] != null && !string.IsNullOrEmpty(loadedData["cameraX"].Value))
                    {
						if (myCharacterCameraUtilities == null)
						{
							myCharacterCameraUtilities = FindObjectOfType<CharacterCameraUtilities>();
						}

						if (myCharacterCameraUtilities != null)
                        {
							myCharacterCameraUtilities.SetOrientation(loadedData["cameraX"].AsFloat, loadedData["cameraY"].AsFloat);
						}
					}
					
					//Set the controlpath or make sure it's unset
					int idx = loadedData["controlPathIDX"].AsInt;
					Debug.Log("PlayerMovement's ControlPath's index is: " + idx);

					// An index of 0 or more is looked up in the control path manager's list; a
					// negative index clears any current path.
					if (idx >= 0)
					{
						Debug.Log("Setting PlayerMovement's ControlPath based on manager's list.");
						thePlayer.SetControlPath(Singleton<PlayerMovementControlPathManager>.instance.GetControlPathWithIndex(idx));
					}
					else
                    {
						Debug.Log("Unsetting PlayerMovement's ControlPath.");
						thePlayer.ForceUnsetControlPath();
					}

					//Make sure in proper move state
					thePlayer.currentMovementMode = PlayerMovement_Enum.MovementMode.Walking;
					thePlayer.turnSpeed = 350f;
					thePlayer.toggleSneak = false;
					thePlayer.leftGround = false;
					thePlayer.isJumping = false;
					thePlayer.isScrambling = false;
					thePlayer.isRolling = false;
					// A fresh list drops references to any balance triggers the player was inside
					// before loading.
					thePlayer.currentBalanceTriggers = new List<Collider>();
					thePlayer.ResetPrivateLedgeVariables();
					thePlayer.onLedge = false;
					thePlayer.climbingUpLedge = false;
					thePlayer.climbingDownLedge = false;
					thePlayer.droppingOffLedge = false;
					thePlayer.ClearCurrentMobilitySpot();
					thePlayer.ExitSidleArea();
					thePlayer.onLadder = false;
					thePlayer.myPlayerAnimation.useLadderIK = false;
					thePlayer.currentLadderRungIndex = 0;
					thePlayer.currentLadder = null;
					thePlayer.timeInAir = 0f;
					thePlayer.forceSneak = (loadedData["forceSneak"].Value == "tr");
					thePlayer.toggleSneak = (loadedData["toggleSneak"].Value == "tr");
					thePlayer.onZipline = false;

					//Return control
					Singleton<ControlManager>.instance.ForceEnableAllPlayerControls();

					//Reset Rigidbody variables
					if (thePlayer.myRB != null)
					{
						thePlayer.myRB.useGravity = true;
						thePlayer.myRB.velocity = Vector3.zero;
						thePlayer.myRB.angularVelocity = Vector3.zero;
						// Rotation is frozen on all axes so physics cannot tip or spin the player;
						// facing comes only from the transform.
						thePlayer.myRB.constraints = (RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ);
					}

					//Force collider enabled state
					thePlayer.SetColliderEnabledState(true);
					thePlayer.SetColliderTriggerState(false);

					//Reset animator bools and close coroutines
					if (thePlayerAnimation == null)
					{
						// Falls back to the movement's own animation when it is a scout animation;
						// otherwise the animator reset below is skipped.
						thePlayerAnimation = thePlayer.myPlayerAnimation as PlayerAnimation_Scout;
					}
					if (thePlayer.myPlayerAnimation != null && thePlayerAnimation != null && thePlayerAnimation.myAnimator != null)
					{
						thePlayer.myPlayerAnimation.StopAllCoroutines();

						// Animator parameters return to idle, grounded values so no climbing,
						// ledge or interaction animation carries over from before the load.
						thePlayerAnimation.myAnimator.SetFloat("Forward", 0f);
						thePlayerAnimation.myAnimator.SetFloat("Turn", 0f);
						thePlayerAnimation.myAnimator.SetBool("IsGrounded", true);
						thePlayerAnimation.myAnimator.SetBool("Scurry", false);
						thePlayerAnimation.myAnimator.SetBool("Sneak", false);
						thePlayerAnimation.myAnimator.SetBool("Smelling", false);
						thePlayerAnimation.myAnimator.SetBool("Pushing", false);
						thePlayerAnimation.myAnimator.SetBool("OnZipline", false);
						thePlayerAnimation.myAnimator.SetBool("InSqueezehole", false);
						thePlayerAnimation.myAnimator.SetBool("LedgeHang", false);
						thePlayerAnimation.myAnimator.SetBool("LedgeSidle", false);
						thePlayerAnimation.myAnimator.SetBool("Crank", false);
						thePlayerAnimation.myAnimator.SetBool("InBarrel", false);
						thePlayerAnimation.myAnimator.SetBool("OnBalance", false);
						thePlayerAnimation.myAnimator.SetBool("AtLedge", false);
						thePlayerAnimation.myAnimator.SetBool("Talking", false);
						thePlayerAnimation.myAnimator.SetBool("IsClimbing", false);
						thePlayerAnimation.myAnimator.SetBool("OnLadder", false);

						//Set root motion false
						thePlayerAnimation.applyRootMotion = false;
						thePlayerAnimation.ResetKinematicState();

						thePlayerAnimation.Reset();
					}

					//Reset Wayglass
					if (theWayglass != null)
					{
						theWayglass.StopAllCoroutines();
						// Each tool leaves its mode before its enabled flag is restored, so a
						// reloaded but disabled tool does not stay in its aiming mode.
						theWayglass.SwitchMode(false, false);
						theWayglass.enabled = (loadedData["spyglassEnabled"].Value == "tr");
						theWayglass.disableWayglassGUI = (loadedData["disableWayglassGUI"].Value == "tr");
					}

					if (theSlingshot != null)
					{
						theSlingshot.StopAllCoroutines();
						theSlingshot.SwitchMode(false);
						theSlingshot.enabled = (loadedData["slingshotEnabled"].Value == "tr");
					}

					//Reset smell
					if (theSmell != null)
					{
						theSmell.StopAllCoroutines();
						theSmell.StopSmelling();
					}

					//Clear interactions
					if (theInteract != null)
					{
						theInteract.StopAllCoroutines();
						theInteract.RemoveAllInteractables();
					}

					//Clear mobility
					if (theMobilityAction != null)
					{
						theMobilityAction.StopAllCoroutines();
						theMobilityAction.RemoveAllMobilitySpots();
						theMobilityAction.ResetMobilitySpot();
						theMobilityAction.mobilityActionEnabled = true;
						// myHeadPoint must carry a Collider, or this line throws and the catch
						// rethrows it.
						theMobilityAction.myHeadPoint.GetComponent<Collider>().enabled = true;
					}

					// Applied only when the key exists in the data; without it, the group ability
					// keeps its current state and its coroutines keep running.
					if (theGroupAbility != null && loadedData["groupEnabled"] != null)
                    {
						theGroupAbility.StopAllCoroutines();
						theGroupAbility.enabled = (loadedData["groupEnabled"].Value == "tr");
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}


	//Load stuff
	IEnumerator MovePlayerRigidbodyCoroutine(Vector3 targetPosition, float targetRotation)
    {
		// Waits one frame before the move and one after it.
		yield return null;
		MovePlayerRigidbody(targetPosition, targetRotation);
		yield return null;
	}

	void MovePlayerRigidbody(Vector3 targetPosition, float targetRotation)
	{
		//Reset player position and rigidbody movement
		if (thePlayer != null && thePlayer.myRB != null)
		{
			// Both the rigidbody and the transform are set so the physics body and the transform
			// agree at once.
			thePlayer.myRB.position = targetPosition;
		}
		transform.position = targetPosition;
		// Pitch and roll are zeroed, leaving only the saved yaw.
		transform.eulerAngles = Vector3.zero.With(y: targetRotation);
	}
}
