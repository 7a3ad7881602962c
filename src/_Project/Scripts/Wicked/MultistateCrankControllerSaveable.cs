/*
 * Saves the linked crank controller's previous and current stage indices as strings. On load it
 * writes them back and calls SetTargetEnabled so the controller applies the restored stage.
 */
using CMSimpleJSON;
using UnityEngine;

public class MultistateCrankControllerSaveable : Saveable
{
	public MultistateCrankController myMultistateCrankController;

	public override JSONClass SaveMe()
	{
		JSONClass jsonClass = base.SaveMe();

		try
		{
			if (myMultistateCrankController != null)
			{
				jsonClass ["previousIndex"] = myMultistateCrankController.previousStageIndex.ToString ();
				jsonClass ["currentIndex"] = myMultistateCrankController.currentStageIndex.ToString ();
			}
		}
		catch (System.Exception e)
		{
			throw e;
		}

		return jsonClass;
	}

	public override void LoadMe(JSONNode loadedData)
	{
		base.LoadMe(loadedData);

		try
		{
			// Data is applied only when the record's uniqueId matches this component's, so a
			// record meant for another saveable leaves the controller untouched.
			if(myMultistateCrankController != null && (string)loadedData["uniqueId"] == uniqueId)
			{
				myMultistateCrankController.previousStageIndex = loadedData["previousIndex"].AsInt;
				myMultistateCrankController.currentStageIndex = loadedData["currentIndex"].AsInt;
				myMultistateCrankController.SetTargetEnabled();
			}
		}
		catch (System.Exception e)
		{
			throw e;
		}
	}
}
