using CMSimpleJSON;
using UnityEngine;

/// <summary>
/// Saves only whether the key's GameObject is active.
/// </summary>
[RequireComponent(typeof(DoorKey))]
public class KeySaveable: Saveable
{
	public bool debug;
	public DoorKey theKey;

	public override void Start()
	{
		base.Start();
		if(theKey == null)
			theKey = GetComponent<DoorKey>();
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(theKey != null)
			{
				//save data here
				if(theKey.gameObject.activeSelf)
					saveObject["active"] = "tr";
				else
					saveObject["active"] = "fa";
			}

		}
		catch(System.Exception myException)
		{
			throw(myException);
		}

		return saveObject;
	}

	//used to load data
	/*
	 * make sure to override this if you want to load specific stuff from the save file
	 * you don't have to read the file you want to load though
	 */
	public override void LoadMe(CMSimpleJSON.JSONNode loadedData)
	{
		if(debug)
			Debug.Log("Loading "+theKey.name+" as "+(string)loadedData["active"]);
		//run the parent function
		base.LoadMe(loadedData);

		try
		{
			//load data here
			if(theKey!= null)
			{
				// This toggles this GameObject, which RequireComponent ensures also carries the
				// DoorKey. An inactive key sets its level flag to newValue; an active key resets
				// it to 0.
				if(loadedData["active"].Value == "tr")
				{
					gameObject.SetActive(true);
					Singleton<LevelManager>.instance.SetLevelFlag(theKey.flagKey, 0);
				}
				else
				{
					gameObject.SetActive(false);
					Singleton<LevelManager>.instance.SetLevelFlag(theKey.flagKey, theKey.newValue);
				}

			}

		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
