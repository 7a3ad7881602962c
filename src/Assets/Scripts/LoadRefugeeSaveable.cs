using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;


[RequireComponent(typeof(LoadSavedRefugees))]
public class LoadRefugeeSaveable: Saveable
{
	public LoadSavedRefugees loadSavedRefugees;
	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(loadSavedRefugees.loadRefugees != null)
			{
				// Indices into toLoadRefugees are saved rather than references. If loadRefugees
				// holds the 1st and 4th entries, this writes count "2", savedRefugees_0 = "0" and
				// savedRefugees_1 = "3".
				List<int> refugeeIndices = new List<int>();

				foreach(Refugee_AI refugee in loadSavedRefugees.loadRefugees)
				{
					for(int i = 0; i < loadSavedRefugees.toLoadRefugees.Count; i++)
					{
						if(refugee == loadSavedRefugees.toLoadRefugees[i])
							refugeeIndices.Add(i);
					}
				}

				saveObject["savedRefugeesCount"] = refugeeIndices.Count.ToString();

				for(int i = 0; i < refugeeIndices.Count; i++)
					saveObject["savedRefugees_"+i] = refugeeIndices[i].ToString();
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
			if( ((string)loadedData["uniqueId"])==uniqueId)
			{
				// load data here
				loadSavedRefugees.loadRefugees = new List<Refugee_AI>();

				int refugeeIndicesCount = loadedData["savedRefugeesCount"].AsInt;

				for(int i = 0; i < refugeeIndicesCount; i++)
				{
					int refugeeIndex  = loadedData["savedRefugees_"+i].AsInt;
					// Indices past the end of toLoadRefugees are skipped.
					if(loadSavedRefugees.toLoadRefugees.Count > refugeeIndex)
						loadSavedRefugees.loadRefugees.Add(loadSavedRefugees.toLoadRefugees[refugeeIndex]);
				}
			}
			else
			{
				// A mismatched uniqueId leaves loadRefugees untouched.
				Debug.LogError("Problem loading saveable for "+name+" "+uniqueId);
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
