using CMSimpleJSON;
using UnityEngine;

public class LockableDoorSaveable: DoorSaveable
{
	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			LockableDoor door;
			if((door = theDoor as LockableDoor) != null)
			{
				// Stored as "tr" or "fa". Anything but "tr" loads as unlocked.
				saveObject["locked"] = door.locked ? "tr" : "fa";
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
		// The lock state is applied before base.LoadMe runs, the reverse of the order used by the
		// other saveables.
		try
		{
			if( ((string)loadedData["uniqueId"])==uniqueId )
			{
				//load data here
				LockableDoor door;

				if((door = theDoor as LockableDoor) != null)
				{
					door.locked = loadedData["locked"].Value == "tr";

					if(door.doorCarveObject != null)
					{
						// The carve object is enabled only while the door is locked.
						door.doorCarveObject.enabled = door.locked;
					}

				}

			}

		}
		catch(System.Exception myException)
		{
			throw(myException);
		}

		//run the parent function
		base.LoadMe(loadedData);
	}
}
