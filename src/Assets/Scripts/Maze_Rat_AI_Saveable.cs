using CMSimpleJSON;
using UnityEngine;

public class Maze_Rat_AI_Saveable : AISenseSaveable
{

	public override void Start()
	{
		base.Start();
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			// theAI comes from AISenseSaveable. Only a Rat_Maze_AI has its active status saved.
			Rat_Maze_AI rat_Maze_AI = theAI as Rat_Maze_AI;
			if (rat_Maze_AI != null)
			{
				saveObject["activeStatus"] = rat_Maze_AI.active ? "tr" : "fa";
			}
		}
		catch (System.Exception myException)
		{
			throw (myException);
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
			Rat_Maze_AI rat_Maze_AI = theAI as Rat_Maze_AI;
			if (rat_Maze_AI != null)
			{
				// Anything but "tr", including a missing key, deactivates the rat.
				rat_Maze_AI.SetActiveStatus(loadedData["activeStatus"].Value == "tr");
				// Awareness is not saved and is always reset to zero on load.
				rat_Maze_AI.SetPlayerAwareness(0f);
			}

		}
		catch (System.Exception myException)
		{
			throw (myException);
		}
	}
}
