using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;
using CMSimpleJSON;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// Also runs in the editor, so the scene event subscriptions exist outside play mode.
/// </summary>
[ExecuteInEditMode]
public class AITargetManager : Singleton<AITargetManager>
{
	#region Members
	//Delegates
	public delegate void TargetCreated(AITarget createdTarget);
	public static event TargetCreated targetCreated;

	public delegate void TargetLost(AITarget lostTarget);

	public static event TargetLost targetLost;

	public delegate void RemoveTargetsOfType(AITargetType targetType);
	public static event RemoveTargetsOfType removeTargetsOfType;

	/// <summary>
	/// Members are matched by number, not position: QuickPatrol is 16 while Hide is 11. Unity
	/// serializes enums as ints, so renumbering remaps existing typeImportanceList data. A new
	/// member needs an unused number.
	/// </summary>
	public enum AITargetType
	{
		Player = 0,
		Refugee = 1,
		LootableObject = 2,
		Sound = 3,
		Scent = 4,
		Trail = 5,
		AIWander = 6,
		Destructable = 7,
		LootStash = 8,
		Search = 9,      // Think flashlight on AI
		Patrol = 10,      // Patrol the Given Path
		QuickPatrol = 16, // Like Patrol except doesn't set home position to current
		Hide = 11,        // Hide from player visibility
		Gather = 12,      // Move to point, gather, then head back to home
		BuddyActivate = 13, // Port to target, fade out, then move back to home and fade in. Assume that the job is done.
		TravelTo = 14,     // Just travel to a point, if it's home then go home.
		QuickTravelTo = 19, // Like travel to except adds a bit more charm
		SprintTravelTo = 20, // Like travel to except make the buddy sprint
		WaitAt = 15,       // Move here at current time of creation, wait at position for wait time, then continue on
		WaitForTime = 17,  // Wait where you are for x amount of time
		InteractCommand = 18, // The AI is being told to interact with something. They walk up to it, do the animation and then wait where they are for x amount of time.
		Final = 99        // Phase final
	}

	public bool logDebug;
	public List<AITargetTypeImportance> typeImportanceList; 
	private List<AITarget> aiTargets;
	public List<AIHidingSpotPool> aiHidingSpotPools;
	public GameObject aiTargetPrefab;
	#endregion

	#region Event Handling
	private void OnEnable()
	{
		SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
	}

	private void OnDisable()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
		SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
	}

	private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, LoadSceneMode arg1)
	{
		// FindObjectsOfType covers every loaded scene, so additively loaded pools are picked up.
		// The whole list is replaced.
		aiHidingSpotPools = new List<AIHidingSpotPool>(FindObjectsOfType<AIHidingSpotPool>());
	}

	private void SceneManager_sceneUnloaded(UnityEngine.SceneManagement.Scene arg0)
	{
		//Clear out the destroyed hiding spots
		aiHidingSpotPools.RemoveAll(item => item == null);
	}
	#endregion

	private void Start()
	{
		if (typeImportanceList == null)
        {
			typeImportanceList = new List<AITargetTypeImportance>();
		}
		aiHidingSpotPools = new List<AIHidingSpotPool>(FindObjectsOfType<AIHidingSpotPool>());
	}

	#region Target Creation
	//This creates a random target on the navmesh in a circle around the player. 
	public AITarget CreateRandomNavMeshTarget(Vector3 currentLocation, float maxDistance, AITargetType type)
	{
		// Defaults: notify is true, allowMultiple is false.
		return CreateRandomNavMeshTarget(currentLocation, maxDistance, type, true);
	}

	public AITarget CreateRandomNavMeshTarget(Vector3 currentLocation, float maxDistance, AITargetType type, bool notify)
	{
		return CreateRandomNavMeshTarget(currentLocation, maxDistance, type, notify, false);
	}

	public AITarget CreateRandomNavMeshTarget(Vector3 currentLocation, float maxDistance, AITargetType type, bool notify, bool allowMultiple)
	{
		if (logDebug)
			Debug.Log($"AITargetManager.CreateRandomNavMeshTarget(currentLocation: {currentLocation}, maxDistance: {maxDistance}, type: {type}, notify: {notify}, allowMultiple: {allowMultiple})", this);

		// insideUnitCircle has radius 1, so (0.5, 0.2) with maxDistance 10 gives an offset of (5,
		// 0, 2). The sample then searches another maxDistance around that point, so the result can
		// lie up to about twice maxDistance away. Mask 1 allows only navmesh area 0.
		Vector2 randomCirclePosition = UnityEngine.Random.insideUnitCircle;
		Vector3 randomPoint = new Vector3(randomCirclePosition.x, 0f, randomCirclePosition.y); // random point in a circle 

		if (NavMesh.SamplePosition(currentLocation + (randomPoint * maxDistance), out var hit, maxDistance, 1))
		{
			if (logDebug)
				Debug.Log("Got a navmesh position for the new target.", this);

			Vector3 finalPosition = hit.position;
			return CreateTarget(finalPosition, ImportanceValueForType(type), type, notify, allowMultiple);
		}
		else
		{
			if (logDebug)
				Debug.Log("Couldn't get a navmesh position for the new target.", this);
			return null;
		}
	}

	public AITarget CreateNavMeshTarget(Vector3 location, float maxDistance, AITargetType type)
	{  //Defaults are used when a type is specifed, but not the importance value
		if (NavMesh.SamplePosition(location, out var hit, maxDistance, 1))
		{
			Vector3 finalPosition = hit.position;
			return CreateTarget(finalPosition, type);
		}
		return null;
	}

	public AITarget CreateNavMeshTarget(Vector3 location, float maxDistance, int importance, AITargetType type)  //Defaults are used when a type is specifed, but not the importance value
	{
		if (NavMesh.SamplePosition(location, out var hit, maxDistance, 1))
		{
			Vector3 finalPosition = hit.position;
			return CreateTarget(finalPosition, importance, type);
		}
		return null;
	}

	//When an AITarget is needed by another object this function creates it, assigns it's importance
	//and returns a ref to it to the calling function.  Objects that return false on null need to implement
	//an IsNull function that allows them to determine if they have been destroyed.  Another alternative approach
	//would be to store these in a list and remove them when destroyed (thinking about dynamic spawning scenes
	//this might be required as it would be best practice to destroy entities no longer in use).		
	public AITarget CreateTarget(Vector3 location, AITargetType type)
	{ //Defaults are used when a type is specifed, but not the importance value
		return CreateTarget(location, ImportanceValueForType(type), type);
	}

	public AITarget CreateTarget(Vector3 location, int importance, AITargetType type)
	{
		return CreateTarget(location, importance, type, true);
	}

	public AITarget CreateTarget(Vector3 location, int importance, AITargetType type, bool notify)
	{
		return CreateTarget(location, importance, type, notify, false);
	}

	public AITarget CreateTarget(Vector3 location, int importance, AITargetType type, bool notify, bool allowMultiple)
	{
		if (logDebug)
			Debug.Log("AITargetManager.CreateTarget(" + location + ", " + importance + ", " + type + ")");
		if (aiTargets == null)
		{
			aiTargets = new List<AITarget>();
		}
		//Clear caches
		aiTargets.RemoveAll(item => item == null);

		//Search for existing targets
		AITarget newTarget = null;
		if (logDebug)
			Debug.Log("Search for existing targets.", this);
		// A target of the same type within 3 units is reused rather than duplicated. The last
		// match in list order wins, and it keeps its old position and importance. allowMultiple
		// skips this search.
		if (aiTargets.Count > 0 && !allowMultiple)
        {
			foreach (AITarget target in aiTargets)
			{
				if (target.myType == type && Vector3.Distance(target.transform.position, location) < 3f)
				{
					newTarget = target;
					if (logDebug)
						Debug.Log("Found an existing target.", this);
				}
			}
		}
		//Create target if needed
		if (newTarget == null && aiTargetPrefab != null)
		{
			if(logDebug)
				Debug.Log("No existing target found.  Making one.", this);
			GameObject thisThing = Instantiate(aiTargetPrefab);
			thisThing.transform.position = location;
			newTarget = thisThing.GetComponent<AITarget>();
			newTarget.myType = type;
			newTarget.importance = importance;
			// Only managed targets are removed by RemoveTarget, saved by SaveMe and destroyed by
			// LoadMe.
			newTarget.managed = true;
			if (newTarget != null)
			{
				aiTargets.Add(newTarget);
			}
		}
		else if (aiTargetPrefab == null)
		{
			Debug.LogError("Cannot create AITarget because the prefab is null!", this);
		}

		// This event fires for a reused target as well as a new one. With no prefab and no match,
		// it passes null.
		if (notify)
		{
			if (targetCreated != null)
				targetCreated(newTarget);
		}

		return newTarget;
	}

	public bool TargetExists(Vector3 location, AITargetType type)
	{
		if (aiTargets == null)
		{
			aiTargets = new List<AITarget>();
		}

		bool targetExists = false;

		//Search for existing targets
		if (aiTargets.Count > 0)
		{
			foreach (AITarget target in aiTargets)
			{
				if (target.myType == type && Vector3.Distance(target.transform.position, location) < 3f)
				{
					targetExists = true;
					break;
				}
			}
		}

		return targetExists;
	}

	/// <summary>
	/// If no navmesh point lies within maxDistance, the target stays where it is and false is
	/// returned.
	/// </summary>
	public bool MoveNavMeshTarget(AITarget target, Vector3 newLocation, float maxDistance)
	{
		if (NavMesh.SamplePosition(newLocation, out var hit, maxDistance, 1))
		{
			target.transform.position = hit.position;
			return true;
		}
		return false;
	}

	public void RemoveTarget(AITarget removeMe)
	{
		if (removeMe != null && removeMe.managed)
		{
			//Remove from my list
			for (int i = aiTargets.Count - 1; i >= 0; i--)
			{
				if (aiTargets[i] == removeMe)
				{
					//Notify objects that are watching this object
					//that the target is going away
					if (targetLost != null)
						targetLost(removeMe);
					aiTargets.RemoveAt(i);
					//Delay destroy briefly to let other objects
					//finish executing OnDisable when this target goes away
					Destroy(removeMe.gameObject, 0.1f);
				}
			}
		}
		//Else don't remove non managed targets.  The targets assigned as patrol points to units fall into this category.
	}

	/// <summary>
	/// Returns true whenever there is a subscriber, even if nothing was forgotten.
	/// </summary>
	public bool MakeAIForgetTargetsOfType(AITargetType targetType)
	{
		if(removeTargetsOfType != null)
        {
			removeTargetsOfType(targetType);
			return true;
        }
		return false;
	}
	#endregion

	#region List AITarget Info Retrieval
	public List<AITarget> GetAITargets()
	{
		// Returns a copy, so callers cannot alter the internal list.
		return new List<AITarget>(aiTargets);
	}

	public int ImportanceValueForType(AITargetType checkType)
	{
		return ImportanceValueForType(checkType, typeImportanceList);
	}

	/// <summary>
	/// The first entry for a type wins, and later duplicates are ignored. An unlisted type gets 0.
	/// </summary>
	private int ImportanceValueForType(AITargetType checkType, List<AITargetTypeImportance> checkList)
	{
		int importanceValue = 0;
		if (checkList != null)
		{
			foreach (AITargetTypeImportance importance in checkList)
			{
				if (importance.type == checkType)
				{
					return importance.importance;
				}
			}
		}
		return importanceValue;
	}
	#endregion

	#region Saving
	/// <summary>
	/// The format is ManagedAITargetsCount plus ManagedTarget_0 through ManagedTarget_(n-1), each
	/// holding one target's JSON as a string. A null entry leaves its index missing, and LoadMe
	/// skips it. For example, a count of 3 with index 1 absent loads 2 targets.
	/// </summary>
	public JSONClass SaveMe()
	{
		JSONClass myData = new JSONClass();
		// An exception is logged and whatever was written so far is returned.
		try
		{
			//Save all the managed targets
			if (aiTargets != null)
			{
				List<AITarget> managedTargets = new List<AITarget>();
				foreach (AITarget target in aiTargets)
				{
					if (target.managed)
					{
						managedTargets.Add(target);
					}
				}
				myData["ManagedAITargetsCount"] = managedTargets.Count.ToString();
				for (int i = 0; i < managedTargets.Count; i++)
				{
					if (managedTargets[i] != null)
					{
						myData["ManagedTarget_" + i] = managedTargets[i].SaveMe().ToString();
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + name + " while saving: " + e.Message + "</color>", gameObject);
		}
		return myData;
	}

	public void LoadMe(JSONNode loadedData)
	{
		// The list is rebuilt from the scene. Managed targets are destroyed because they are
		// recreated from the save, while unmanaged ones stay. The 0.1 s delay means the old and
		// new targets briefly coexist in the scene.
		aiTargets = new List<AITarget>(FindObjectsOfType<AITarget>()); //Should catch all of them
		for (int i = aiTargets.Count - 1; i >= 0; i--)
		{
			if (aiTargets[i] == null)
			{
				aiTargets.RemoveAt(i);
			}
			else if (aiTargets[i].managed)
			{
				//Destroy all the managed targets
				Destroy(aiTargets[i].gameObject, 0.1f);
				aiTargets.RemoveAt(i);
			}
		}
		try
		{
			int count = loadedData["ManagedAITargetsCount"].AsInt;
			for (int i = 0; i < count; i++)
			{
				string targetToLoad = loadedData["ManagedTarget_" + i];
				if (!string.IsNullOrEmpty(targetToLoad))
				{
					JSONNode loadMe = JSONNode.Parse(targetToLoad);
					if (aiTargetPrefab != null)
					{
						GameObject thisThing = Instantiate(aiTargetPrefab);
						AITarget newTarget = thisThing.GetComponent<AITarget>();
						if (newTarget != null)
						{
							newTarget.LoadMe(loadMe, true);
							aiTargets.Add(newTarget);
							newTarget.PrintMe();
						}
					}
					else if (aiTargetPrefab == null)
					{
						Debug.LogError("Cannot create AITarget because the prefab is null!", this);
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + name + ": " + e.Message + "</color>", gameObject);
		}
	}

	/// <summary>
	/// Unmanaged targets are dropped from the list but not destroyed.
	/// </summary>
	public void RemoveUnmanagedTargets()
	{
		for (int i = aiTargets.Count - 1; i >= 0; i--)
		{
			if (!aiTargets[i].managed)
			{
				aiTargets.RemoveAt(i);
			}
		}
	}
	#endregion
}

[System.Serializable]
public class AITargetTypeImportance
{
	public AITargetManager.AITargetType type;
	public int importance;

	public AITargetTypeImportance(AITargetManager.AITargetType setType, int setImportance)
	{
		type = setType;
		importance = setImportance;
	}
}
