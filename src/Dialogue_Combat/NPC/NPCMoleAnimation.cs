using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Animator script for the mole NPCs. Adjusts animations to the Mole's special animations.
/// </summary>
/// 
[ExecuteAlways]
public class NPCMoleAnimation : NPCAnimation
{
    public ParticleSystem myDigParticleSystem;

    //Unique mole animations
    private const string a_burrow_floor = "Mole_Burrow_Floor", a_burrow_wall = "Mole_Burrow_Wall", a_emerge_floor = "Mole_Emerge_Floor", a_emerge_wall = "Mole_Emerge_Wall", a_emerge_ceiling = "Mole_Emerge_Ceiling";

    #region moleBalanceBoolReplacement
    /// <summary>
    /// Moles ignore the balancing bool.
    /// </summary>
    public override void UpdateBalancingBool(bool newBool)
    {
        
    }

    #endregion


    #region UniqueToMoleDigTunnelingAnimationValues
    public void EnterBurrow(MoleDigInfo.DigType digType)
    {
        if (myAnimator != null)
        {
            //Disable the mole collider for digging
            if(myAI != null && myAI.GetType() == typeof(Refugee_AI))
            {
                ((Refugee_AI)myAI).myCollider.enabled = false;
            }

            // Going through the property means OnAnimatorMove also makes a Refugee_AI rigidbody
            // kinematic while burrowing.
            applyRootMotion = true;

            // Only Floor and Wall have burrow states; any other dig type keeps the current
            // animation.
            if(digType == MoleDigInfo.DigType.Floor)
            {
                myAnimator.CrossFadeInFixedTime(a_burrow_floor, .25f);
            }
            else if(digType == MoleDigInfo.DigType.Wall)
            {
                myAnimator.CrossFadeInFixedTime(a_burrow_wall, .25f);
            }
        }
    }

    public void FinishEnterBurrow()
    {
        // This only runs in the Enter stage, so a repeated call after the stage moves to Traveling
        // does nothing.
        if (myAI != null && myAI.GetType() == typeof(Refugee_AI) && ((Refugee_AI)myAI).currentDigStage == Refugee_AI.DigStages.Enter)
        {
            if (myDigParticleSystem != null)
            {
                myDigParticleSystem.Play();
            }
            
            ((Refugee_AI)myAI).currentDigStage = Refugee_AI.DigStages.Traveling;
            
            //This could probably be a little less messy but I think everything's working? (The idea is that we just need to reset the rotation to what it was when it just started walking into the wall, based on moving the direction of the cart travels)
            //However it's also important to make sure that if it's moving the prefabs, it should emerge in a different direction than expected. It should reground in its expected position.
            if(((Refugee_AI)myAI).currentDigInfo != null && ((Refugee_AI)myAI).currentDigInfo.cartStartingPosition > 0)
            {
                // Any running lerp is stopped first so two routines never write the transform at
                // once.
                if (lerpRoutine != null)
                {
                    StopCoroutine(lerpRoutine);
                    lerpRoutine = null;
                }
                // A positive cart starting position turns the mole half round, matching the yaw
                // flip used for BurrowEnter targets.
                lerpRoutine = StartCoroutine(LerpTo(Vector3.zero, true, Quaternion.Euler(0, 180, 0), true, 1));
            }
            else
            {
                if (lerpRoutine != null)
                {
                    StopCoroutine(lerpRoutine);
                    lerpRoutine = null;
                }
                lerpRoutine = StartCoroutine(LerpTo(Vector3.zero, true, Quaternion.identity, true, 1));
            }


            applyRootMotion = false;

            //Just want to avoid the rigidbody being involved with what the npc is doing
            myAI.ExternalNavMeshBools(false, false, false);
        }
    }

    public void ExitBurrow(MoleDigInfo.DigType digType)
    {
        if (myAnimator != null)
        {
            //Hide the refugee particle system to make it seem like the dig exit is going without it
            if (myDigParticleSystem != null)
            {
                // StopEmitting lets particles already in the air fade out instead of vanishing.
                myDigParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }

            applyRootMotion = true;


            if (digType == MoleDigInfo.DigType.Floor)
            {
                myAnimator.CrossFadeInFixedTime(a_emerge_floor, .25f);
            }
            else if (digType == MoleDigInfo.DigType.Wall)
            {
                myAnimator.CrossFadeInFixedTime(a_emerge_wall, .25f);
            }
            else if (digType == MoleDigInfo.DigType.Ceiling)
            {
                myAnimator.CrossFadeInFixedTime(a_emerge_ceiling, .25f);
            }
            else if (digType == MoleDigInfo.DigType.None)
            {
                //just walk, I don't want weird errors if the npc walks on something without ground.
                myAnimator.CrossFadeInFixedTime(a_defaultMovement, .25f);
            }
        }
    }

    public void FinishExitBurrow()
    {
        // This only runs in the Exit stage, and the collider and navigation only come back once
        // the mole is out.
        if (myAI != null && myAI.GetType() == typeof(Refugee_AI) && ((Refugee_AI)myAI).currentDigStage == Refugee_AI.DigStages.Exit)
        {
            ((Refugee_AI)myAI).currentDigStage = Refugee_AI.DigStages.Out;

            applyRootMotion = false;
            //Re-enable the mole collider after digging
            if (myAI != null && myAI.GetType() == typeof(Refugee_AI))
            {
                ((Refugee_AI)myAI).myCollider.enabled = true;
            }

            //Let the npc use its navigation again
            myAI.ExternalNavMeshBools(true, true, true);
        }
    }
    #endregion


}
