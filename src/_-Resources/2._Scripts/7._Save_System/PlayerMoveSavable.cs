using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CMSimpleJSON;

/// <summary>
/// Savable script applied to the Player, responsible for saving and loading the player's position and rotation, whether the Slingshot or Wayglass are enabled, 
/// the path the player's on (if any) and other relevant player controls information.
/// </summary>
public class PlayerMoveSavable : Saveable
{
	/// <summary>
	/// The player movement component.
	/// </summary>
	public PlayerMovement thePlayer;

    /// <summary>
    /// The player animation component.
    /// </summary>
    public PlayerAnimation thePlayerAnimation;

    /// <summary>
    /// The spyglass/wayglass component.
    /// </summary>
    public Wayglass theSpyglass;

    /// <summary>
    /// The slingshot component.
    /// </summary>
    public Slingshot theSlingshot;

    /// <summary>
    /// The smell component.
    /// </summary>
    public Smell theSmell;

    /// <summary>
    /// The interact component.
    /// </summary>
    public Interact theInteract;

    /// <summary>
    /// The mobility action component.
    /// </summary>
    public MobilityAction theMobilityAction;

    /// <summary>
    /// The group ability component.
    /// </summary>
    public Group theGroupAbility;

    /// <summary>
    /// OnEnable, check for Save Manager manipulation.
    /// </summary>
    public void OnEnable ()
    {
        // This is paired with the removals in OnDisable. Each enable adds the handlers once and
        // each disable takes them off, so they never pile up or outlive this component.
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset += SaveManager_checkPointReset;
    }

    /// <summary>
    /// SaveManager_checkPointReset, respond to when a checkpoint reset has finished.
    /// </summary>
    void SaveManager_checkPointReset ()
    {
        // This re-enables only the five components that the reset start disabled. Spyglass,
        // Slingshot and Group are left as LoadMe set them from the save.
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
    }

    /// <summary>
    /// SaveManager_checkPointResetStarted, respond to when a checkpoint reset is starting.
    /// </summary>
    void SaveManager_checkPointResetStarted ()
    {
        // In Unity, disabling a MonoBehaviour does not stop its running coroutines, so each one is
        // stopped explicitly. Spyglass, Slingshot and Group keep their enabled state here; LoadMe
        // sets it from the save.
        if (thePlayer != null)
        {
            thePlayer.StopAndNullCoroutines();
            thePlayer.enabled = false;
        }
        if (thePlayerAnimation != null)
        {
            thePlayerAnimation.StopAllCoroutines();
            thePlayerAnimation.enabled = false;
        }
        if (theSpyglass != null)
        {
            theSpyglass.StopAllCoroutines();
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
    }

    /// <summary>
    /// Cleanup actions, unsubscribe from Save Manager events.
    /// </summary>
    public void OnDisable ()
    {
        // This removes the same handlers that OnEnable added, so a disabled or destroyed player no
        // longer reacts to checkpoint resets.
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

    /// <summary>
    /// Start, setup component references and defaults.
    /// </summary>
    public override void Start ()
    {
        //Base start actions.
        base.Start ();

        //Find and attach player components if not already set.
        if (thePlayer == null)
        {
            // GetComponent searches only this GameObject. A missing component stays null, and the
            // null checks elsewhere then skip it.
            thePlayer = GetComponent <PlayerMovement>();
        }

        //Find and attach Spyglass component if not already set.
        if (theSpyglass == null)
        {
            theSpyglass = GetComponent <Wayglass>();
        }

        //Find and attach Slingshot component if not already set.
        if (theSlingshot == null)
        {
            theSlingshot = GetComponent <Slingshot>();
        }

        //Find and attach the Smell component if not already set.
        if (theSmell == null)
        {
            theSmell = GetComponent <Smell>();
        }

        //Find and attach the Interact component if not already set.
        if (theInteract == null)
        {
            theInteract = GetComponent <Interact>();
        }

        //Find and attach the MobilityAction component if not already set.
        if (theMobilityAction == null)
        {
            theMobilityAction = GetComponent <MobilityAction>();
        }

        //Find and attach the Group component if not already set.
        if (theGroupAbility == null)
        {
            theGroupAbility = GetComponent <Group>();
        }
    }

    /// <summary>
    /// SaveMe, save the player's position, rotation and various movement related settings.
    /// </summary>
    public override JSONClass SaveMe ()
    {
        //Setup saved data using base saved data.
        JSONClass savedData = base.SaveMe ();

        //If the player movement component is set, save player data.
        if(thePlayer != null)
        {
            try
            {
                //Save the current player position as a string including the x, y, and z components, separated by colons.
                if(SaveManager.instance != null && SaveManager.instance.overridePlayerPosition && SaveManager.instance.playerPosition != null)
                {
                    // When the Save Manager overrides the position, that object's world position
                    // and local Euler angles are saved instead of the player's. The format is
                    // "x:y:z", e.g. "1.5:0:-3.25", which LoadMe splits on ':'.
                    savedData ["position"] = SaveManager.instance.playerPosition.transform.position.x + ":" + SaveManager.instance.playerPosition.transform.position.y + ":" + SaveManager.instance.playerPosition.transform.position.z;
                    savedData ["rotation"] = SaveManager.instance.playerPosition.transform.localEulerAngles.x + ":" + SaveManager.instance.playerPosition.transform.localEulerAngles.y + ":" + SaveManager.instance.playerPosition.transform.localEulerAngles.z;
                }
                else
                {
                    // The position is saved in world space and the rotation as local Euler angles.
                    // LoadMe clears the parent first, so the rotation is applied relative to the
                    // scene root.
                    savedData["position"] = thePlayer.transform.position.x + ":" + thePlayer.transform.position.y + ":" + thePlayer.transform.position.z;
                    savedData["rotation"] = thePlayer.transform.localEulerAngles.x + ":" + thePlayer.transform.localEulerAngles.y + ":" + thePlayer.transform.localEulerAngles.z;
                }

                //Save the index of the control path the Player Movement component is on, if any.
                savedData["controlPathIDX"] = thePlayer.GetControlPathManagerIndex().ToString();

                //If the Spyglass component is set, save relevant data.
                if(theSpyglass != null)
                {
                    if(theSpyglass.enabled == true)
                    {
                        // Booleans are stored as "tr" or "fa". LoadMe compares against "tr" only,
                        // so any other value, or a missing key, loads as false.
                        savedData["spyglassEnabled"] = new JSONData ("tr");
                    }
                    else
                    {
                        savedData["spyglassEnabled"] = new JSONData ("fa");
                    }

                    if(theSpyglass.disableWayglassGUI == true)
                    {
                        savedData["disableWayglassGUI"] = new JSONData ("tr");
                    }
                    else
                    {
                        savedData["disableWayglassGUI"] = new JSONData ("fa");
                    }
                }

                //If the Slingshot component is set, save relevant data.
                if(theSlingshot != null)
                {
                    if(theSlingshot.enabled == true)
                    {
                        savedData["slingshotEnabled"] = new JSONData ("tr");
                    }
                    else
                    {
                        savedData["slingshotEnabled"] = new JSONData ("fa");
                    }
                }

                //If the Group Ability component is found, save whether or not the player is in group-mode.
                if (theGroupAbility != null)
                {
                    // LoadMe applies groupEnabled only when the key exists. A save without it
                    // leaves the Group component's enabled state as it was.
                    if (theGroupAbility.enabled == true)
                    {
                        savedData["groupEnabled"] = new JSONData ("tr");
                    }
                    else
                    {
                        savedData["groupEnabled"] = new JSONData ("fa");
                    }
                }

                //If player has toggle-sneak enabled, save.
                if(thePlayer.toggleSneak == true)
                {
                    savedData["toggleSneak"] = new JSONData ("tr");
                }
                else
                {
                    savedData["toggleSneak"] = new JSONData ("fa");
                }

                //If player has force-sneak enabled, save.
                if (thePlayer.forceSneak == true)
                {
                    savedData["forceSneak"] = new JSONData ("tr");
                }
                else
                {
                    savedData["forceSneak"] = new JSONData ("fa");
                }
            }
            catch(System.Exception e)
            {
                throw e;
            }
        }

        //Return the data to be saved.
        return savedData;
    }

    /// <summary>
    /// LoadMe, load player data from the loadedData parameter and apply it to the player.
    /// </summary>
    /// <param name="loadedData">Loaded data.</param>
    public override void LoadMe (JSONNode loadedData)
    {
        //Do base load.
        base.LoadMe (loadedData);

        //If the player movement component is set, load player data.
        if(thePlayer != null)
        {
            // Nothing below runs unless the saved uniqueId matches this savable, so data for
            // another savable is ignored.
            try
            {
                //Check the unique ID of the loaded data against the savable ID.
                if((string)loadedData["uniqueId"] == uniqueId)
                {
                    //Temporarily set the parent to the root area.
                    transform.SetParent (null);

                    //Turn position string into usable position.
                    Vector3 thePos = Vector3.zero;
                    // With fewer than three parts the position stays Vector3.zero. A part that
                    // float.Parse cannot read throws, and the exception leaves LoadMe.
                    string[] theSplitPos = ((string)loadedData["position"]).Split(':');
                    if(theSplitPos.Length > 2)
                    {
                        thePos.x = float.Parse(theSplitPos[0]);
                        thePos.y = float.Parse(theSplitPos[1]);
                        thePos.z = float.Parse(theSplitPos[2]);
                    }

                    //Stop all player and save-dependent coroutines.
                    thePlayer.StopAllCoroutines ();
                    thePlayer.ResetMyTrigger ();

                    //Move the player.
                    if(gameObject.activeInHierarchy == true)
                    {
                        // StartCoroutine cannot run on an inactive GameObject, so the move is only
                        // queued when this object is active in the hierarchy. Otherwise the saved
                        // position is never applied, while rotation and every reset below still
                        // are.
                        StartCoroutine (MovePlayerRigidbody (thePos));
                    }

                    //Turn rotation string into usable rotation.
                    thePos = Vector3.zero;
                    // Reusing thePos is fine because Vector3 is a struct. The coroutine above
                    // already holds its own copy of the position.
                    string[] theSplitRot = ((string)loadedData["rotation"]).Split(':');
                    if(theSplitRot.Length > 2)
                    {
                        thePos.x = float.Parse(theSplitRot[0]);
                        thePos.y = float.Parse(theSplitRot[1]);
                        thePos.z = float.Parse(theSplitRot[2]);
                    }

                    //Update the player's rotation.
                    thePlayer.transform.localEulerAngles = thePos;

                    //Load the index of the control path the Player Movement component is on, if any.
                    int controlPathIDX = loadedData["controlPathIDX"].AsInt;
                    Debug.Log ("PlayerMovement's ControlPath's index is: " + controlPathIDX);
                    // A negative index unsets the control path. Any index of zero or more needs
                    // PlayerMovementControlPathManager.instance to exist.
                    if(controlPathIDX >= 0)
                    {
                        Debug.Log ("Setting PlayerMovement's ControlPath based on manager's list.");
                        thePlayer.SetControlPath (PlayerMovementControlPathManager.instance.GetControlPathWithIndex (controlPathIDX));
                    }
                    else
                    {
                        Debug.Log ("Unsetting PlayerMovement's ControlPath.");
                        thePlayer.ForceUnsetControlPath ();
                    }

                    //Reset the player's movement state.
                    thePlayer.currentMovementMode = PlayerMovement.MovementMode.Normal;
                    // This overwrites any turn speed set in the Inspector with 350 on every load.
                    thePlayer.turnSpeed = 350;
                    thePlayer.toggleSneak = false;
                    thePlayer.leftGround = false;
                    thePlayer.isJumping = false;
                    thePlayer.isScrambling = false;
                    thePlayer.isRolling = false;
                    // Fresh lists are assigned, so no colliders or targets from before the load
                    // stay referenced.
                    thePlayer.currentBalanceTriggers = new List<Collider>();
                    thePlayer.onLedge = false;
                    thePlayer.climbingUpLedge = false;
                    thePlayer.droppingOffLedge = false;
                    thePlayer.inSidleArea = false;
                    thePlayer.preventForward = false;
                    thePlayer.preventBack = false;
                    thePlayer.onLadder = false;
                    thePlayer.myPlayerAnimation.useLadderIK = false;
                    thePlayer.ladderPosition = 0;
                    thePlayer.ladderMatchTargets = new List<GameObject>();
                    thePlayer.timeInAir = 0f;
                    // The sneak flags are restored from the save after the movement reset above
                    // has cleared toggleSneak.
                    thePlayer.forceSneak = loadedData["forceSneak"].Value == "tr";
                    thePlayer.toggleSneak = loadedData["toggleSneak"].Value == "tr";

                    //Enable all game controls, just in case.
                    ControlManager.instance.ForceEnableAllPlayerControls ();

                    //If the player's RB is set, reset the player's velocity & constraints.
                    if (thePlayer.myRB != null)
                    {
                        // Assigning FreezeRotation replaces every constraint, so any position
                        // freezes on the Rigidbody are cleared as well.
                        thePlayer.myRB.useGravity = true;
                        thePlayer.myRB.velocity = Vector3.zero;
                        thePlayer.myRB.constraints = RigidbodyConstraints.FreezeRotation;
                    }

                    //If the player's col is set, reset the player's collider properties.
                    if (thePlayer.myCol != null)
                    {
                        thePlayer.myCol.enabled = true;
                        thePlayer.myCol.isTrigger = false;
                        // This restores the default physics material in case a movement state left
                        // a different one on the collider.
                        thePlayer.myCol.material = thePlayer.defaultPhysicsMaterial;
                    }

                    //Reset player animator-related properties.
                    if(thePlayer.myPlayerAnimation != null && thePlayer.myPlayerAnimation.myAnimator != null)
                    {
                        // These names must match the Animator Controller's parameters. A parameter
                        // that doesn't exist only logs a warning and changes nothing.
                        thePlayer.myPlayerAnimation.StopAllCoroutines ();
                        thePlayer.myPlayerAnimation.ResetKinematicState ();
                        thePlayer.myPlayerAnimation.myAnimator.SetFloat ("Forward", 0);
                        thePlayer.myPlayerAnimation.myAnimator.SetFloat ("Turn", 0);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("IsGrounded", true);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Scurry", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Sneak", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Smelling", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Pushing", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("OnZipline", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("InSqueezehole", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("LedgeHang", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("LedgeSidle", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Crank", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("InBarrel", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("OnBalance", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("AtLedge", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("Talking", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("IsClimbing", false);
                        thePlayer.myPlayerAnimation.myAnimator.SetBool ("OnLadder", false);
                        thePlayer.myPlayerAnimation.applyRootMotion = false;
                        thePlayer.myPlayerAnimation.ResetAnimator ();
                    }

                    //Unset the spyglass mode if this component exists.
                    if(theSpyglass != null)
                    {
                        theSpyglass.StopAllCoroutines ();
                        // The mode is left first, and only then is the enabled flag restored. A
                        // missing key leaves the component disabled.
                        theSpyglass.SwitchMode (false, false);
                        theSpyglass.enabled = loadedData["spyglassEnabled"].Value == "tr";
                        theSpyglass.disableWayglassGUI = loadedData["disableWayglassGUI"].Value == "tr";
                    }

                    //Unset the slingshot mode if this component exists.
                    if(theSlingshot != null)
                    {
                        theSlingshot.StopAllCoroutines ();
                        theSlingshot.SwitchMode (false);
                        // As with the spyglass, a missing slingshotEnabled key loads as disabled.
                        theSlingshot.enabled = loadedData["slingshotEnabled"].Value == "tr";
                    }

                    //Unset all smell parameters.
                    if(theSmell != null)
                    {
                        theSmell.StopAllCoroutines ();
                        theSmell.StopSmelling ();
                    }

                    //Remove all lingering interactables.
                    if(theInteract != null)
                    {
                        theInteract.StopAllCoroutines ();
                        theInteract.RemoveAllInteractables ();
                    }

                    //Remove all lingering mobility spots and reset the mobility action component.
                    if(theMobilityAction != null)
                    {
                        theMobilityAction.StopAllCoroutines ();
                        theMobilityAction.RemoveAllMobilitySpots ();
                        theMobilityAction.ResetMobilitySpot ();
                        theMobilityAction.mobilityActionEnabled = true;
                        // myHeadPoint must be set and carry a Collider, or this line throws.
                        theMobilityAction.myHeadPoint.GetComponent <Collider>().enabled = true;
                    }

                    //Stop all coroutines on the Group Ability component, and enable/disable it based on save, if any.
                    if(theGroupAbility != null && loadedData["groupEnabled"] != null)
                    {
                        theGroupAbility.StopAllCoroutines ();
                        theGroupAbility.enabled = loadedData["groupEnabled"].Value == "tr";
                    }
                }
            }
            catch(System.Exception e)
            {
                throw e;
            }
        }
    }

    /// <summary>
    /// MovePlayerRigidbody, wait a frame so the PlayerMovement's script can update, then directly move the player to the target position.
    /// </summary>
    /// <param name="targetPosition">Target position.</param>
    IEnumerator MovePlayerRigidbody (Vector3 targetPosition)
    {
        //Wait a frame for the PlayerMovement script to update.
        yield return null;

        //Move the player Rigidbody and GameObject transform to the saved position.
        if(thePlayer != null && thePlayer.myRB != null)
        {
            // This runs one frame after LoadMe, so rotation and all state resets land before the
            // move. The Rigidbody position and the transform are both set so they agree at once,
            // without waiting for the next physics step.
            thePlayer.myRB.position = targetPosition;
            transform.position = targetPosition;
        }
        else
        {
            transform.position = targetPosition;
        }

        //Wait a frame.
        yield return null;
    }
}
