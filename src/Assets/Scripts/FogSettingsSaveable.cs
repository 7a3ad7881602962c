/*
 * Saves and restores the scene-wide fog settings held in RenderSettings. The colour is written as
 * "r:g:b:a"; the mode is written as its integer, and distances and density as float strings.
 * Loading checks the uniqueId and then applies each key separately, so a key that fails its check
 * leaves that setting as it is.
 */
using UnityEngine;
using CMSimpleJSON;

public class FogSettingsSaveable:Saveable
{
	
	/// <summary>
	/// Scratch values used only inside LoadMe.
	/// </summary>
	Color colorTemp;
	int tempInt;

	public override void Start()
	{
		// Outside play mode, base Start is skipped.
		if(Application.isPlaying == false)
			return;
		
		base.Start();
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			//save data here
			saveObject["fogColor"] = string.Format("{0}:{1}:{2}:{3}"
				, RenderSettings.fogColor.r.ToString()
				, RenderSettings.fogColor.g.ToString()
				, RenderSettings.fogColor.b.ToString()
				, RenderSettings.fogColor.a.ToString());

			saveObject["fogMode"] = ((int)RenderSettings.fogMode).ToString();
			saveObject["fogStartDistance"] = RenderSettings.fogStartDistance.ToString();
			saveObject["fogEndDistance"] = RenderSettings.fogEndDistance.ToString();
			saveObject["fogDensity"] = RenderSettings.fogDensity.ToString();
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

			if( ((string)loadedData["uniqueId"])==uniqueId )
			{

				if(loadedData["fogColor"] != null)
				{
					

					string colordata = (string)loadedData["fogColor"];
					if(string.IsNullOrEmpty(colordata) == false)
					{
						string[] colorSplit = colordata.Split(new char[]{':'});

						// The colour needs four parts; for example, "0.5:0.5:0.6:1" gives r=0.5,
						// g=0.5, b=0.6, a=1. With fewer parts the fog colour is left unchanged.
						if(colorSplit.Length > 3)
						{
							colorTemp = RenderSettings.fogColor;
							colorTemp.r = float.Parse(colorSplit[0]);
							colorTemp.g = float.Parse(colorSplit[1]);
							colorTemp.b = float.Parse(colorSplit[2]);
							colorTemp.a = float.Parse(colorSplit[3]);
							RenderSettings.fogColor = colorTemp;
						}
					}

				}

				if(loadedData["fogMode"] != null)
				{
					tempInt = loadedData["fogMode"].AsInt;
					// Only 1 to 3 are accepted, matching Unity's Linear, Exponential and
					// ExponentialSquared; any other number keeps the current mode.
					if(tempInt > 0 && tempInt < 4)
						RenderSettings.fogMode = (FogMode)tempInt;
				}

				if(loadedData["fogStartDistance"] != null)
					RenderSettings.fogStartDistance = loadedData["fogStartDistance"].AsFloat;

				if(loadedData["fogEndDistance"] != null)
					RenderSettings.fogEndDistance = loadedData["fogEndDistance"].AsFloat;

				if(loadedData["fogDensity"] != null)
					RenderSettings.fogDensity = loadedData["fogDensity"].AsFloat;
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
