/*
 * Plays a squawk sound when an AI changes state or behaviour, and records combinations that have
 * no sound configured. Base_AI state events go to UpdateCurrentAIState, which keeps each AI's last
 * state and behaviour and calls NewAIState only on a real change. NewAIState either plays the
 * matching sound or adds the combination to unknownAssociations. That list is loaded from
 * PlayerPrefs on Start and saved on each scene change to a scene whose name lacks "Splash".
 */
using System.Collections.Generic;
using CMSimpleJSON;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class SquawkAssociation
{
	public AIEnum.AIRace race;
	public AIEnum.AIState state;
	public AIEnum.AIBehaviours behaviour;
	[SoundGroup]
	public string defaultSquawkSound;
	public List<RatSpecificSquawk> ratSquawkSounds;
}

[System.Serializable]
public class RatSpecificSquawk
{
	public string aiName;
	[SoundGroup]
	public string squawkSound;
}

[System.Serializable]
public class StateAssociation
{
	public Base_AI ai;
	public AIEnum.AIState currentState;
	public AIEnum.AIBehaviours currentBehaviour;
}

public class AISquawkManager : Singleton<AISquawkManager>
{
	public bool debug;
	public List<SquawkAssociation> aiSquawkAssociations;
	public List<SquawkAssociation> unknownAssociations;
	public List<StateAssociation> aiStateAssociations;
	private string lastSquawk;
	private float timeSinceSquawk;
	/// <summary>
	/// A rat may repeat the same sound as lastSquawk only once this many seconds have passed; a
	/// different sound plays at once.
	/// </summary>
	public float minimumSquawkRepeatTime = 5f;

	private void Start()
	{
		aiStateAssociations = new List<StateAssociation>();
		unknownAssociations = new List<SquawkAssociation>();
		LoadUnknownAssoiations();
		timeSinceSquawk = 0f;
	}

	private void Update()
	{
		timeSinceSquawk += Time.deltaTime;
	}

	private void OnEnable()
	{
		Base_AI.aiStateChanged += AIStateChanged;
		SceneManager.activeSceneChanged += ActiveSceneChanged;
	}

	private void OnDisable()
	{
		Base_AI.aiStateChanged -= AIStateChanged;
		SceneManager.activeSceneChanged -= ActiveSceneChanged;
	}

	private void AIStateChanged(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		UpdateCurrentAIState(theAI, newState, newBehaviour);
	}

	private void ActiveSceneChanged(Scene oldScene, Scene newScene)
	{
		// Cleared because the old scene's AIs are gone, so the first state event from each AI in
		// the new scene counts as new and squawks.
		aiStateAssociations = new List<StateAssociation>();
		if (newScene.name != null && !newScene.name.Contains("Splash"))
		{
			SaveUnknownAssociations();
		}
	}

	/// <summary>
	/// The first report from an AI always counts as a change, while a repeat of the same state and
	/// behaviour is ignored, so a sound plays once per transition.
	/// </summary>
	private void UpdateCurrentAIState(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		bool foundAssociation = false;
		foreach (StateAssociation thisState in aiStateAssociations)
		{
			if (thisState.ai == theAI)
			{
				foundAssociation = true;
				if (thisState.currentState != newState || thisState.currentBehaviour != newBehaviour)
				{
					thisState.currentState = newState;
					thisState.currentBehaviour = newBehaviour;
					NewAIState(theAI, newState, newBehaviour);
				}
				break;
			}
		}

		if (!foundAssociation)
		{
			StateAssociation tempState = new StateAssociation();
			tempState.ai = theAI;
			tempState.currentState = newState;
			tempState.currentBehaviour = newBehaviour;
			aiStateAssociations.Add(tempState);
			NewAIState(theAI, newState, newBehaviour);
		}
	}

	/// <summary>
	/// Only the first matching association is used. Non-rats play its default sound, and rats play
	/// only a sound listed for their name, compared case-insensitively. In either case the
	/// combination counts as known and is removed from the unknown list.
	/// </summary>
	private void NewAIState(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		bool squawkFound = false;
		foreach (SquawkAssociation squawk in aiSquawkAssociations)
		{
			if (squawk.race == theAI.aIRace && squawk.state == newState && squawk.behaviour == newBehaviour)
			{
				squawkFound = true;
				if (squawk.race != AIEnum.AIRace.Rat)
				{
					MasterAudio.PlaySound3DAtTransform(squawk.defaultSquawkSound, theAI.transform);
					break;
				}
				else
				{
					Rat_AI ratAI = (Rat_AI)theAI;
					string squawkName = "";
					// The loop does not stop at a match, so if several entries share the rat's
					// name, the last one allowed wins.
					foreach (RatSpecificSquawk ratSquawk in squawk.ratSquawkSounds)
					{
						//	If it's a rat, cycle through the rat specific squawks and see if that rat is played, otherwise skip it
						if (ratAI.AIName.ToUpper() == ratSquawk.aiName.ToUpper())
						{
							//	Find the Play Specific squwak, and play that sound
							if ((ratSquawk.squawkSound != lastSquawk) || (timeSinceSquawk >= minimumSquawkRepeatTime))
								squawkName = ratSquawk.squawkSound;
						}
					}
					
					// With minimumSquawkRepeatTime 5, the same sound requested 3 seconds after it
					// last played leaves squawkName empty and nothing plays. At 6 seconds it plays
					// and the timer resets.
					if (squawkName != "")
					{
						MasterAudio.PlaySound3DAtTransform(squawkName, theAI.transform);
						lastSquawk = squawkName;
						timeSinceSquawk = 0f;
					}
					break;
				}
			}
		}

		if (!squawkFound)
			AddUnknownSquawk(theAI, newState, newBehaviour);
		else
			RemoveUnknownSquawk(theAI, newState, newBehaviour);
	}

	private void AddUnknownSquawk(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		bool foundMatch = false;
		foreach (SquawkAssociation squawk in unknownAssociations)
		{
			if (squawk.race == theAI.aIRace && squawk.state == newState && squawk.behaviour == newBehaviour)
			{
				foundMatch = true;
				break;
			}
		}

		if (!foundMatch)
		{
			SquawkAssociation newAssociation = new SquawkAssociation();
			newAssociation.race = theAI.aIRace;
			newAssociation.state = newState;
			newAssociation.behaviour = newBehaviour;
			unknownAssociations.Add(newAssociation);
		}
	}

	/// <summary>
	/// Scans from the end and removes only the first match it meets.
	/// </summary>
	public void RemoveUnknownSquawk(Base_AI theAI, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
	{
		for (int i = unknownAssociations.Count - 1; i >= 0; i--)
		{
			if (unknownAssociations[i].race == theAI.aIRace && unknownAssociations[i].state == newState && unknownAssociations[i].behaviour == newBehaviour)
			{
				unknownAssociations.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Matching ignores state and takes the first entry with the given race and behaviour. A
	/// non-empty aiName must equal a listed name exactly, otherwise nothing plays; nothing plays
	/// either when location is null.
	/// </summary>
	public void PlaySquawk(Transform location, AIEnum.AIRace race, AIEnum.AIBehaviours behaviour, string aiName = "")
	{
		//	If the rat name isn't null then use it to find the specific rat association, otherwise, just use the default one
		string squawkName = "";
		foreach (SquawkAssociation squawk in aiSquawkAssociations)
		{
			if (squawk.race == race && squawk.behaviour == behaviour)
			{
				if (string.IsNullOrEmpty(aiName))
				{
					squawkName = squawk.defaultSquawkSound;
				}
				else
				{
					foreach (RatSpecificSquawk ratSquawk in squawk.ratSquawkSounds)
					{
						if (ratSquawk.aiName.Equals(aiName))
						{
							squawkName = ratSquawk.squawkSound;
							break;
						}
					}
				}
				break;
			}
		}

		if (!string.IsNullOrEmpty(squawkName) && location != null)
		{
			MasterAudio.PlaySound3DAtTransform(squawkName, location);
		}
	}

	/// <summary>
	/// Stores the count under "unknownsquawks" and each entry's enums as integer strings under
	/// "UNKNOWNASSOCIATIONS"; LoadUnknownAssoiations reads the same keys back.
	/// </summary>
	private void SaveUnknownAssociations()
	{
		JSONClass SAVEME = new JSONClass();
		SAVEME["name"] = base.name;
		SAVEME["unknownsquawks"] = unknownAssociations.Count.ToString();
		for (int i = 0; i < unknownAssociations.Count; i++)
		{
			SAVEME["UNKNOWNASSOCIATIONS"][i]["race"] = ((int)unknownAssociations[i].race).ToString();
			SAVEME["UNKNOWNASSOCIATIONS"][i]["state"] = ((int)unknownAssociations[i].state).ToString();
			SAVEME["UNKNOWNASSOCIATIONS"][i]["behaviour"] = ((int)unknownAssociations[i].behaviour).ToString();
		}
		 SAVEME.ToString();
		if (debug)
			Debug.Log("SAVEME: " + SAVEME);

		PlayerPrefs.SetString("SQUAWK_UNKNOWN_ASSOCIATIONS", SAVEME.ToString());
	}

	/// <summary>
	/// An empty or missing preference leaves the list empty. Stored integers are cast to the enums
	/// unchecked, and entries are appended to the list Start has just created.
	/// </summary>
	private void LoadUnknownAssoiations()
	{
		int unknownAssociationCount = 0;
		string LOADME = PlayerPrefs.GetString("SQUAWK_UNKNOWN_ASSOCIATIONS");
		if (LOADME != "")
		{
			if (debug)
				Debug.Log("LOADME: " + LOADME);
			JSONNode N = JSONNode.Parse(LOADME);
			if (N != null)
			{
				unknownAssociationCount = N["unknownsquawks"].AsInt;
				for (int i = 0; i < unknownAssociationCount; i++)
				{
					SquawkAssociation newSquawk = new SquawkAssociation();
					newSquawk.race = (AIEnum.AIRace)N["UNKNOWNASSOCIATIONS"][i]["race"].AsInt;
					newSquawk.state = (AIEnum.AIState)N["UNKNOWNASSOCIATIONS"][i]["state"].AsInt;
					newSquawk.behaviour = (AIEnum.AIBehaviours)N["UNKNOWNASSOCIATIONS"][i]["behaviour"].AsInt;

					unknownAssociations.Add(newSquawk);
				}
			}
		}
	}
}
