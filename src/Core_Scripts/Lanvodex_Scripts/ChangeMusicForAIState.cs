/*
 * Switches the background playlist to suit the highest state held by any AI. Each
 * Base_AI.aiStateChanged event updates or adds that AI's entry in aiStateAssociations, and then
 * the maximum state over all entries is recomputed. When that maximum changes, the ChangeBGMusic
 * coroutine picks the matching AIStateBGMusic entry and starts its playlist.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AIStateBGMusic
{
	/// <summary>
	/// Highest AI state this entry covers, compared with &gt;= in the enum's order.
	/// </summary>
	public AIEnum.AIState maxState;
	[DarkTonic.MasterAudio.SoundGroup]
	public string bgAudio;
}

public class ChangeMusicForAIState : MonoBehaviour
{
	public List<AIStateBGMusic> aiStateBGMusics;
	public AIStateBGMusic currentMusicState;
	public AIEnum.AIState newState;
	public AIEnum.AIState currentState;

	public float minStateTime;

	public List<StateAssociation> aiStateAssociations;

	private void OnEnable()
	{
		Base_AI.aiStateChanged += AIStateChanged;
	}

	private void OnDisable()
	{
		Base_AI.aiStateChanged -= AIStateChanged;
	}
	

	private void AIStateChanged(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		UpdateCurrentAIState(theAI, newState, newBehaviour);

	}

	private void UpdateCurrentAIState(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		bool updatedAIState = false;

		foreach (StateAssociation item in aiStateAssociations)
		{
			// Entries are matched by AI reference, so each AI keeps a single entry that holds its
			// latest state and behaviour.
			if (item.ai == theAI)
			{
				updatedAIState = true;
				if(item.currentState == newState && item.currentBehaviour == newBehaviour)
				{
					break;
				}
				else
				{
					item.currentState = newState;
					item.currentBehaviour = newBehaviour;
					break;
				}
			}
		}
		// new state
		if(!updatedAIState)
		{
			StateAssociation newAssociation = new StateAssociation();
			newAssociation.ai = theAI;
			newAssociation.currentState = newState;
			newAssociation.currentBehaviour = newBehaviour;
			aiStateAssociations.Add(newAssociation);
		}
		
		

		DetermineCurrentHighState();

	}

	private void DetermineCurrentHighState()
	{
		// determine highest state level
		newState = AIEnum.AIState.none;
		foreach (var item in aiStateAssociations)
		{
			if(item.currentState > newState)
			{
				newState = item.currentState;
			}
		}

		
		if (newState != currentState)
		{
			float waitTime = 2f;
			// A state the current music already covers switches at once, while a higher one waits
			// 2 seconds. Stopping the coroutine by name first means a change within that wait
			// restarts it.
			if (currentMusicState.maxState >= newState)
			{
				waitTime = 0f;
			}
			currentState = newState;
			StopCoroutine("ChangeBGMusic");
			StartCoroutine("ChangeBGMusic", waitTime);
		}
		
	}

	private IEnumerator ChangeBGMusic(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		AIStateBGMusic newMusicState = null;
		// The last entry whose maxState is at or above the state wins, so list order decides
		// between overlapping entries. newState is read after the wait, so the latest state is
		// used.
		foreach (var item in aiStateBGMusics)
		{
			if (item.maxState >= newState)
			{
				newMusicState = item;
			}
		}

		// If the state stays within the same entry's range, the running playlist is not restarted.
		if (newMusicState != null && currentMusicState != newMusicState)
		{
			currentMusicState = newMusicState;
			
			MasterAudio.StartPlaylist(currentMusicState.bgAudio);
		}
	}
}
