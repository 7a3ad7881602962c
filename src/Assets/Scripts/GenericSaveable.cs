using UnityEngine;
using CMSimpleJSON;

/// <summary>
/// Saves the player's world position and local Euler rotation as "x:y:z" strings.
/// </summary>
public class GenericSaveable:Saveable
{
	public GameObject thePlayer;
	public Rigidbody playerRigidbody;
	public Collider playerCollider;

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			//save data here
			saveObject["position"] = thePlayer.transform.position.x
				+ ":" + thePlayer.transform.position.y
				+ ":" + thePlayer.transform.position.z;

			saveObject["rotation"] = thePlayer.transform.localEulerAngles.x
				+ ":" + thePlayer.transform.localEulerAngles.y
				+ ":" + thePlayer.transform.localEulerAngles.z;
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
				
				string[] posSplit;
				Vector3 pos = Vector3.zero;
				posSplit = ((string)loadedData["position"]).Split(new char[]{':'});

				// With fewer than three parts, the player is placed at the world origin.
				if(posSplit.Length > 2)
				{
					pos.x = float.Parse(posSplit[0]);
					pos.y = float.Parse(posSplit[1]);
					pos.z = float.Parse(posSplit[2]);
				}

				thePlayer.transform.position = pos;
				string[] rotSplit;
				// pos is reused for the rotation, so a malformed rotation sets the angles to zero.
				pos = Vector3.zero;
				rotSplit = ((string)loadedData["rotation"]).Split(new char[]{':'});

				if(rotSplit.Length > 2)
				{
					pos.x = float.Parse(rotSplit[0]);
					pos.y = float.Parse(rotSplit[1]);
					pos.z = float.Parse(rotSplit[2]);
				}

				thePlayer.transform.localEulerAngles = pos;
				// Gravity is always turned on and the collider made solid after loading, whatever
				// their state was at save time.
				playerRigidbody.useGravity = true;
				playerCollider.isTrigger = false;
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
