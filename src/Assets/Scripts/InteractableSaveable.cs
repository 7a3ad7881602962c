using CMSimpleJSON;
using UnityEngine;

/// <summary>
/// Saves active state, enabled state and interaction count.
/// </summary>
public class InteractableSaveable: Saveable
{
	public Interactable myInteractable;

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(myInteractable != null)
			{
				// save the state (active or inactive)
				saveObject["active"] = myInteractable.gameObject.activeSelf ? "t" : "f";

				// save whether enabled or disabled
				saveObject["enabled"] = myInteractable.enabled ? "t" : "f";

				// save the number of times it hs been interacted with
				saveObject["numInteractions"] = myInteractable.numInteractions.ToString();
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
		//run the parent function
		base.LoadMe(loadedData);

		try
		{
			// Unlike most saveables here, data is applied without comparing uniqueId.
			if(myInteractable != null)
			{
				// load whether the object is active or not.
				myInteractable.gameObject.SetActive(loadedData["active"].Value == "t");

				// get whether hte object is enabled or not
				myInteractable.enabled = loadedData["enabled"].Value == "t";

				// set the number of times the object has been interacted with
				int parseResult = 0;
				// An unparseable count leaves the current value.
				if(int.TryParse(loadedData["numInteractions"].Value, out parseResult))
				{
					myInteractable.numInteractions = parseResult;
				}
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}

}
