using UnityEngine;

public class ToggleLantern : PlayerAbility
{
    public Animator characterAnimator;
    public GameObject lantern;
    public Transform handHolder;
    public Transform tailHolder;
    public bool startValue = false;
    private bool currentValue;
    private bool valueSet = false;

    private PlayerMovement_Base myPM;
    public bool disableLanternInScene = false;

    protected override void Start()
    {
        //We set our current value to our start value
        base.Start();

        currentValue = startValue;

        // The scene override wins over startValue, so the lantern starts hidden and toggling is
        // blocked.
        if(disableLanternInScene)
        {
            currentValue = false;
        }

        lantern.SetActive(currentValue);
        valueSet = true;

        myPM = GetComponent<PlayerMovement_Base>();

        SetLanternAnimatorValue();
    }

    protected override void UseAbility()
    {
        //Run only if we have not manually disabled the ability
        if (!disableLanternInScene && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Lantern))
        {
            //Make sure we don't enter the script if the playermovement is empty
            if (myPM != null)
            {
                //Make sure we don't enter the script if we are doing some action with other priorities
                if (myPM.currentMovementMode == PlayerMovement_Enum.MovementMode.Default
                    || myPM.currentMovementMode == PlayerMovement_Enum.MovementMode.Walking
                    || myPM.currentMovementMode == PlayerMovement_Enum.MovementMode.Sneaking)
                {
                    //Make sure that we don't use our lantern while in mid-air (or climbing, for example)
                    if (myPM.isGrounded && !myPM.onLadder)
                    {
                        // currentValue is flipped before the sequence runs, so it holds the
                        // requested state rather than what is visible.
                        currentValue = !currentValue; //Flip our value

                        //If we're not scurrying, proceed with the sequence
                        if (myPM.currentMovementMode != PlayerMovement_Enum.MovementMode.Scurrying)
                        {
                            if (currentValue) //Equip it if the toggle is true
                            {
                                GetLanternSequence();
                            }
                            else //Otherwise, hide it
                            {
                                StowLanternSequence();
                            }
                        }
                        else//If our mouse is scurrying, we need to flag an error to make sure our animation is proper once our scurrying has ended
                        {
                            // Marks the state as unapplied so that Update shows or hides the
                            // lantern from currentValue when scurrying ends.
                            valueSet = false;
                        }
                    }
                }
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        //Check if our player is scurrying, and stow our lantern automatically
        if (myPM.currentMovementMode == PlayerMovement_Enum.MovementMode.Scurrying)
        {
            if (lantern.activeSelf)
            {
                lantern.SetActive(false);
                // Clearing the flag makes Update restore the lantern once scurrying ends, even
                // when it was shown by other means.
                valueSet = false; //We set this to false, in case our lantern was unequipped without trigering the breach by other means. This allows us to restore it once the player stops scurrying
            }
        }
        else
        {
            // This runs once per interruption. It reapplies the stored state after scurrying, and
            // valueSet stays true until the next interruption.
            if(!valueSet)//If we had triggered a breach in the middle of a lantern shenanigan, we must now correct our actions
            {
                valueSet = true;
                lantern.SetActive(currentValue);
            }
        }//end mouse check
    }


    public void LanternFreezeMovement()
    {
        Singleton<ControlManager>.instance.DisablePlayerControls(this, ControlManager.ControlType.Movement);
    }

    public void LanternReleaseMovement()
    {
        Singleton<ControlManager>.instance.EnablePlayerControls(this, ControlManager.ControlType.Movement);
    }

    public void LanternToTail()
    {
        if (lantern != null && tailHolder != null)
        {
            // With worldPositionStays false, zeroing the local pose snaps the lantern onto the
            // holder's origin and orientation.
            lantern.transform.SetParent(tailHolder, false);
            lantern.transform.localPosition = Vector3.zero;
            lantern.transform.localRotation = Quaternion.identity;
        }
    }

    public void LanternToHand()
    {
        if (lantern != null && handHolder != null)
        {
            lantern.transform.SetParent(handHolder, false);
            lantern.transform.localPosition = Vector3.zero;
            lantern.transform.localRotation = Quaternion.identity;
        }
    }

    public void SetLanternAnimatorValue()
    {
        if(characterAnimator != null)
        {
            // The parameter name must match the Animator's bool exactly.
            characterAnimator.SetBool("Holding Lantern", currentValue);
        }
    }

    [ContextMenu("Get Out My Lantern")]
    public void GetLanternSequence()
    {
        if (characterAnimator != null)
        {
            // Movement is frozen here, and neither sequence releases it. LanternReleaseMovement
            // has to be called later to re-enable it.
            LanternFreezeMovement();
            currentValue = false;
            // The blend length is a fraction of the state's length, so a 2-second state blends
            // over 0.2 seconds.
            characterAnimator.CrossFade("Get Lantern", 0.1f);
        }
    }

    [ContextMenu("Stow My Lantern")]
    public void StowLanternSequence()
    {
        if (characterAnimator != null)
        {
            LanternFreezeMovement();
            characterAnimator.CrossFade("Stash Lantern", 0.1f);
        }
    }


    public void ShowLantern()
    {
        ToggleLanternVisibility(true);
    }

    public void HideLantern()
    {
        ToggleLanternVisibility(false);
    }

    private void ToggleLanternVisibility(bool newState)
    {
        if (lantern != null)
        {
            currentValue = newState;
            OverrideLanternVisibility(newState);
        }
    }

    //We call this to see our lantern disappear without changing its value
    private void OverrideLanternVisibility(bool newState)
    {
        if (lantern != null)
        {
            lantern.SetActive(newState);
        }
    }
}
