/*
 * Saves a rat AI's incapacitated and enabled flags as "tr" or "fa" alongside the sense saveable's
 * data, and restores them on load. Before applying them, LoadMe clears animator bools, aggression,
 * fight target, reputation, smelling, noise and player awareness, so the rat resumes from a calm
 * state.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class RatAISaveable : AISenseSaveable
{
	/// <summary>
	/// When set, Start hides the rat's game object, but only in play mode.
	/// </summary>
	public bool startRatDisabled;

	public override void Start()
	{
		base.Start();
		if (startRatDisabled && Application.isPlaying)
		{
			theAI.gameObject.SetActive(false);
		}
	}
	
	public override JSONClass SaveMe()
	{
		JSONClass jsonclass = base.SaveMe();
		try
		{
			// theAI must be a Rat_AI, or the cast throws and the catch rethrows the exception.
			Rat_AI rat_AI = (Rat_AI)theAI;
			if (rat_AI.isIncapacitated())
			{
				jsonclass["incaped"] = "tr";
			}
			else
			{
				jsonclass["incaped"] = "fa";
			}
			if (rat_AI.enabled)
			{
				jsonclass["aiEnabled"] = "tr";
			}
			else
			{
				jsonclass["aiEnabled"] = "fa";
			}
			if (debug)
			{
				Debug.Log("Rat AI saved: " + jsonclass.ToString(), this);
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
		base.LoadMe(loadedData);
		try
		{
			Rat_AI rat_AI = (Rat_AI)theAI;
			if ((string)loadedData["uniqueId"] == uniqueId)
			{
				if (theAI != null && theAI.myAnimator != null)
				{
					theAI.myAnimator.SetBool("Crouch", false);
					theAI.myAnimator.SetBool("Sniffing", false);
					theAI.myAnimator.SetBool("Searching", false);
					theAI.myAnimator.SetBool("Looting", false);
					theAI.myAnimator.SetBool("Stashing", false);
					theAI.myAnimator.SetBool("Drunk", false);
					theAI.myAnimator.SetBool("Asleep", false);
					theAI.myAnimator.SetBool("Cheering", false);
					theAI.myAnimator.SetBool("Taunting", false);
					theAI.SetTalkingAnimation(AudioInteractions.AnimationType.None);
				}
				if (rat_AI != null)
				{
					// Aggression, rivalry and awareness are zeroed so the rat resumes without
					// carrying a fight or alert from before the load.
					rat_AI.aggrivated = false;
					rat_AI.targetRat = null;
					rat_AI.reputation = 0f;
					if (rat_AI.fightParticles != null)
					{
						rat_AI.fightParticles.gameObject.SetActive(false);
					}
					rat_AI.activeSmelling = false;
					rat_AI.heardNoise = false;
					if (rat_AI.myCollider != null)
					{
						rat_AI.myCollider.isTrigger = false;
					}
					rat_AI.taunting = false;
					rat_AI.SetPlayerAwareness(0f);
					// Either Incapacitate or Recapactitate is called on every matching load, so
					// the saved state is applied whatever state the rat was in.
					if (loadedData["incaped"].Value == "tr")
					{
						rat_AI.Incapacitate();
					}
					else
					{
						rat_AI.Recapactitate();
					}
					// Any value other than "tr", including a missing key, leaves the rat AI
					// disabled.
					if (loadedData["aiEnabled"].Value == "tr")
					{
						rat_AI.enabled = true;
					}
					else
					{
						rat_AI.enabled = false;
					}
				}
			}
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}
}
