/*
 * Saves and restores the active state, position, rotation and scale of a list of GameObjects, each
 * aspect switched on by an inspector field. Every key carries the list index as a suffix
 * ("active0", "position1", "scale2"), so the list's order and length must be the same at save and
 * at load. Position and rotation are read and written either in local or in world space, depending
 * on their SaveType. In play mode, Start can deactivate every listed object before running base
 * Start.
 */
using System.Collections.Generic;
using CMSimpleJSON;
using DarkTonic.MasterAudio;
using UnityEngine;

public class GameObjectSaveable: Saveable
{
	public List<GameObject> myGameObjects;
	public bool saveActiveState;

	/// <summary>
	/// Selects which transform space a value is read from and written to; DontSave skips the value
	/// entirely.
	/// </summary>
	public enum SaveType
	{
		DontSave,
		Local,
		World
	}

	public SaveType positionSaveType;
	public SaveType rotationSaveType; 
	public bool saveScale = false;

	public bool startDisabled;
	/// <summary>
	/// Scratch vector shared by SaveMe and LoadMe.
	/// </summary>
	Vector3 vector3Temp;
	public override void Start()
	{
		if(Application.isPlaying == false)
			return;

		if(startDisabled)
		{
			foreach(GameObject go in myGameObjects)
			{
				go.SetActive(false);
			}
		}
		
		base.Start();
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(myGameObjects != null)
			{
				for(int i = 0; i < myGameObjects.Count; i++)
				{
					if(saveActiveState)
						saveObject["active"+i] = myGameObjects[i].activeSelf ? "tr" : "fa";

					if(positionSaveType != SaveType.DontSave)
					{
						switch(positionSaveType)
						{
							case SaveType.Local:
								vector3Temp = myGameObjects[i].transform.localPosition;
								break;
							case SaveType.World:
								vector3Temp = myGameObjects[i].transform.position;
								break;
							default:
								vector3Temp = Vector3.zero;
								break;
						}
						// For example, a position of (1, 2.5, 0) is written as "1:2.5:0".
						saveObject["position"+i] = vector3Temp.x
							+ ":" + vector3Temp.y
							+ ":" + vector3Temp.z;
					}

					if(rotationSaveType != SaveType.DontSave)
					{
						switch(rotationSaveType)
						{
						case SaveType.Local:
							vector3Temp = myGameObjects[i].transform.localEulerAngles;
							break;
						case SaveType.World:
							vector3Temp = myGameObjects[i].transform.eulerAngles;
							break;
						default:
							vector3Temp = Vector3.zero;
							break;
						}

						saveObject["rotation"+i] = vector3Temp.x
							+ ":" + vector3Temp.y
							+ ":" + vector3Temp.z;
					}

					if(saveScale)
					{
						saveObject["scale"+i] = myGameObjects[i].transform.localScale.x
							+ ":" + myGameObjects[i].transform.localScale.y
							+ ":" + myGameObjects[i].transform.localScale.z;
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

			if( ((string)loadedData["uniqueId"])==uniqueId && myGameObjects != null)
			{
				vector3Temp = Vector3.zero;
				for(int i = 0; i < myGameObjects.Count; i++)
				{
					
					if(saveActiveState)
					{
						string active = (string)loadedData["active"+i];
						// Any value other than exactly "tr" deactivates the object.
						myGameObjects[i].SetActive(string.Compare(active, "tr") == 0);
					}

					if(positionSaveType != SaveType.DontSave)
					{
						string myPos = (string)loadedData["position"+i];
						if(string.IsNullOrEmpty(myPos) == false)
						{
							string[] posSplit = myPos.Split(new char[]{':'});

							// At least three parts are required; any parts beyond the third are
							// ignored.
							if(posSplit.Length > 2)
							{
								vector3Temp.x = float.Parse(posSplit[0]);
								vector3Temp.y = float.Parse(posSplit[1]);
								vector3Temp.z = float.Parse(posSplit[2]);
							}
						}

						switch(positionSaveType)
						{
						case SaveType.Local:
							myGameObjects[i].transform.localPosition = vector3Temp;
							break;
						case SaveType.World:
							myGameObjects[i].transform.position = vector3Temp;
							break;
						default:
							break;
						}
					}

					if(rotationSaveType != SaveType.DontSave)
					{
						// Reset before parsing, so a missing or short rotation string sets the
						// angles to zero.
						vector3Temp = Vector3.zero;
						string myRot = (string)loadedData["rotation"+i];
						if(string.IsNullOrEmpty(myRot) == false)
						{
							string[] rotSplit = myRot.Split(new char[]{':'});

							if(rotSplit.Length > 2)
							{
								vector3Temp.x = float.Parse(rotSplit[0]);
								vector3Temp.y = float.Parse(rotSplit[1]);
								vector3Temp.z = float.Parse(rotSplit[2]);
							}
						}

						switch(rotationSaveType)
						{
						case SaveType.Local:
							myGameObjects[i].transform.localEulerAngles = vector3Temp;
							break;
						case SaveType.World:
							myGameObjects[i].transform.eulerAngles = vector3Temp;
							break;
						default:
							break;
						}
					}

					if(saveScale)
					{

						vector3Temp = Vector3.zero;
						string myScale = (string)loadedData["scale"+i];
						if(string.IsNullOrEmpty(myScale) == false)
						{
							string[] scaleSplit = myScale.Split(new char[]{':'});

							if(scaleSplit.Length > 2)
							{
								vector3Temp.x = float.Parse(scaleSplit[0]);
								vector3Temp.y = float.Parse(scaleSplit[1]);
								vector3Temp.z = float.Parse(scaleSplit[2]);
							}
						}
						// The vector was reset to zero above, so a missing or short scale string
						// leaves the object at scale zero.
						myGameObjects[i].transform.localScale = vector3Temp;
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
