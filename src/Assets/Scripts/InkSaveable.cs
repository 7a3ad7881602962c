/*
 * Saves every Ink story variable known to the DialogManager as an integer, together with a flag
 * saying whether it is boolean. On load, the story is reset first; the variables the reset story
 * declares are then enumerated, and each is looked up in the save. Saved keys for names the story
 * does not declare are therefore ignored. Boolean variables are restored as "true" or "false", and
 * the others as integers.
 */
using System.Collections.Generic;
using CMSimpleJSON;
using Ink.Runtime;
using UnityEngine;

public class InkSaveable: Saveable
{
	public bool debug;
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			//save data here
			VariablesState allVars = Singleton<DialogManager>.instance.GetAllStoryVariables();

			if(allVars != null)
			{
				foreach(string varName in allVars)
				{
					if(varName != null)
					{
						// For example, a variable "gold" holding 3 is saved as "variable_gold"="3"
						// with "variable_gold_isBool"="f".
						string key = "variable_"+varName;
						string keyIsBool = "variable_"+varName+"_isBool";
						int value = Singleton<DialogManager>.instance.GetStoryVariable(varName);
						if(debug)
							Debug.Log("Saving "+key+" as "+value);
						saveObject[key] = value.ToString();

						if(Singleton<DialogManager>.instance.IsStoryVariableBool(varName))
							saveObject[keyIsBool] = "t";
						else
							saveObject[keyIsBool] = "f";
					}
				}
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
			// Resets the story before any values are written, so the saved values are applied on
			// top of a reset story.
			Singleton<DialogManager>.instance.ResetStory();
			VariablesState allVars = Singleton<DialogManager>.instance.GetAllStoryVariables();
			if(allVars != null)
			{
				// Names are collected first, so the setting loop below does not run while the
				// variable state is being enumerated.
				List<string> varNames = new List<string>();
				foreach(string varName in allVars)
					varNames.Add(varName);

				for(int i = 0; i < varNames.Count; i++)
				{
					string key = "variable_"+varNames[i];
					string keyIsBool = "variable_"+varNames[i]+"_isBool";
					int value = loadedData[key].AsInt;
					// Any flag other than "f" is treated as boolean: a value of 0 becomes "false",
					// and any other value becomes "true".
					if(((string)loadedData[keyIsBool]) != "f")
					{
						if(value == 0)
							Singleton<DialogManager>.instance.SetStoryVariable(varNames[i], "false");
						else
							Singleton<DialogManager>.instance.SetStoryVariable(varNames[i], "true");
					}
					else
					{
						Singleton<DialogManager>.instance.SetStoryVariable(varNames[i], value);
					}
				}
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
