/*
 * Saves and restores a refugee AI on top of the sense-based saveable. SaveMe adds warmth and a set
 * of flags to the base JSON, with each flag written as "t" or "f", and LoadMe reads those same
 * keys back after the base load has placed the object. For moles not in the Out dig stage, the
 * saved position is replaced by the end of the nav mesh link they are on. On load, such moles are
 * put back into walking with root motion off. LoadMe also clears behaviours, ignored targets,
 * scents and animator bools so the AI restarts from a neutral state.
 */
using System;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.AI;

public class RefugeeAISaveable : AISenseSaveable
{
	/// <summary>
	/// When set, Start deactivates the AI's game object, but only in play mode; edit-mode execution
	/// leaves it active.
	/// </summary>
	[SerializeField]
	private bool startDisabled;

	public override void Start()
	{
		base.Start();
		if (startDisabled && Application.isPlaying)
		{
			theAI.gameObject.SetActive(false);
		}
	}
	
	public override JSONClass SaveMe()
	{
		// Base fields are written first; the keys below are added to the same object and may
		// overwrite base keys such as position.
		JSONClass jsonclass = base.SaveMe();
		try
		{
			Refugee_AI refugee_AI = (Refugee_AI)theAI;
			if (refugee_AI != null)
            {
				// The three enabled flags are only written when their component exists, and LoadMe
				// only reads them when the same component exists.
				if (refugee_AI.myTarget != null)
				{
					jsonclass["targetEnabled"] = ((refugee_AI.myTarget.enabled) ? "t" : "f");
				}
				// Written with float.ToString and read back with float.Parse in LoadMe, both using
				// the current culture.
				jsonclass["warmth"] = refugee_AI.warmth.ToString();
				if (refugee_AI.myCollider != null)
				{
					jsonclass["colliderEnabled"] = ((refugee_AI.myCollider.enabled) ? "t" : "f");
				}
				if (refugee_AI.myDialogCollider != null)
				{
					jsonclass["dialogColliderEnabled"] = ((refugee_AI.myDialogCollider.enabled) ? "t" : "f");
				}
				jsonclass["sneaking"] = ((refugee_AI.sneaking) ? "t" : "f");

				//Overwrite position for Moles on the NavMeshLink because offset issues when loading
				if (refugee_AI.aIRace == AIEnum.AIRace.Mole && refugee_AI.currentDigStage != Refugee_AI.DigStages.Out)
                {
					bool foundLinkPosition = false;
					Vector3 endPosition = Vector3.negativeInfinity;
					// The agent's live off-mesh link end transform is preferred; the stored
					// myLinkData is used only when the agent has no current link.
					if (theAI.myNavMeshAgent.currentOffMeshLinkData.offMeshLink != null)
					{
						endPosition = theAI.myNavMeshAgent.currentOffMeshLinkData.offMeshLink.endTransform.position;
						foundLinkPosition = true;
					}
					//Alt method in case we somehow need it
					else if (theAI.myLinkData != null)
					{
						// endPoint is treated as relative to the link object, e.g. an endPoint of
						// (0,1,2) on a link at (10,0,0) saves (10,1,2).
						endPosition = theAI.myLinkData.endPoint + theAI.myLinkData.transform.position;
						foundLinkPosition = true;
					}

					// If neither link source exists, the position from the base save is kept and
					// negativeInfinity is never written.
					if (foundLinkPosition)
					{
						// Same x:y:z layout that the loaders split on ':'.
						jsonclass["position"] = endPosition.x.ToString() + ":" + endPosition.y.ToString() + ":" + endPosition.z.ToString();
						if (debug)
                        {
							Debug.Log(string.Format("Overwrote mole refugee's saved position: {0}", endPosition));
                        }
					}
				}
			}
		}
		catch (Exception ex)
		{
			throw ex;
		}
		return jsonclass;
	}

	public override void LoadMe(JSONNode loadedData)
	{
		try
		{
			// Only data whose uniqueId matches this saveable is applied; any other data is logged
			// as an error and changes nothing here.
			if ((string)loadedData["uniqueId"] == uniqueId)
			{
				Refugee_AI refugee_AI = (Refugee_AI)theAI;

				//Remove from offmeshlink if required
				refugee_AI.ExternalForceOffNavMeshLink();

				//Load saveable first, which sets MONO object position to be correct
				base.LoadMe(loadedData);

				if (theAI != null && theAI.myAnimator != null)
				{
					// Any saved value other than "t" reads as not sneaking.
					refugee_AI.sneaking = (loadedData["sneaking"].Value == "t");
					theAI.myAnimator.SetBool("MobilityMode", false);
					theAI.myAnimator.SetBool("Smelling", false);
					theAI.myAnimator.SetBool("OnLadder", false);
					theAI.myAnimator.SetBool("Pushing", false);
					theAI.myAnimator.SetBool("InBarrel", false);
					theAI.myAnimator.SetBool("OnLedge", false);
					theAI.myAnimator.SetBool("InSqueezehole", false);
					theAI.myAnimator.SetBool("Cranking", false);
				}
				if (refugee_AI != null)
				{
					// State, behaviours, ignored targets and scent tracking are cleared so the AI
					// re-evaluates from nothing after the load.
					refugee_AI.myState = AIEnum.AIState.none;
					refugee_AI.myBehaviours.Clear();
					refugee_AI.targetsToIgnore.Clear();
					refugee_AI.activeSmelling = false;
					refugee_AI.scentsToTrack.Clear();
					if (refugee_AI.myCollider != null)
					{
						refugee_AI.myCollider.isTrigger = false;
					}
					if (refugee_AI.myTarget != null)
					{
						refugee_AI.myTarget.enabled = (loadedData["targetEnabled"].Value == "t");
					}
					if (refugee_AI.myCollider != null)
					{
						refugee_AI.myCollider.enabled = (loadedData["colliderEnabled"].Value == "t");
					}
					if (refugee_AI.myDialogCollider != null)
					{
						refugee_AI.myDialogCollider.enabled = (loadedData["dialogColliderEnabled"].Value == "t");
					}
					refugee_AI.ResetCurrentMovementCoroutine();
					// Warmth is parsed after the other fields, so a bad value throws only once
					// they have been restored.
					refugee_AI.warmth = float.Parse((string)loadedData["warmth"]);
				}

				//Extra stuff for handling offmeshlink
				if (refugee_AI.myNavMeshAgent != null && refugee_AI.myNavMeshObstacle != null)
				{
					//Reset the carving as it might have been turned on
					refugee_AI.ExternalNavMeshBools(true, true, true);
					// After the bools are reset, the obstacle is on exactly when the agent is off,
					// so the two are not active together.
					refugee_AI.myNavMeshObstacle.enabled = !refugee_AI.myNavMeshAgent.enabled;
				}

				//Handle mole stuff
				if(refugee_AI.currentDigStage != Refugee_AI.DigStages.Out)
                {
					// Moles still mid-dig restart their walking animation with root motion off,
					// matching the link-end position that SaveMe wrote.
					if (theAI.myAnimationScript is NPCMoleAnimation npcMoleAnimation)
					{
						npcMoleAnimation.BeginWalking();
						npcMoleAnimation.applyRootMotion = false;
					}
				}
			}
            else
            {
				Debug.LogError("Problem loading saveable for " + name + " " + uniqueId);
            }
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}
}
