/*
 * Records and restores a floating object's state through the Saveable save and load cycle. Start
 * captures the object's starting world position, rotation and active flag. Load later reuses that
 * captured state to reset anything that has no saved placement. Saving writes rigidbody gravity
 * and constraints. For bridge pieces it also writes either the bridge and target identifiers plus
 * a colon-separated local position, or the string "null" while the bridge is incomplete. Loading
 * acts only when the saved uniqueId matches this component's, and then either resets the object or
 * repositions a bridge piece and hands it the saved identifiers.
 */
using CMSimpleJSON;
using UnityEngine;

public class FloatingObjectSavable: Saveable
{
	public FloatingObject floatingObject;

	/// <summary>
	/// Captured in Start and restored by LoadMe. If LoadMe ran before Start, these would still hold
	/// their defaults (zero vectors and false).
	/// </summary>
	Vector3 startingPosition;
	Vector3 startingRotation;
	bool startingActive;
	public override void Start()
	{
		base.Start();
		// Falls back to a FloatingObject on the same GameObject. If there is none, the starting
		// values are never captured and save and load do nothing beyond the base class.
		if(floatingObject == null)
			floatingObject = GetComponent(typeof(FloatingObject)) as FloatingObject;

		if(floatingObject != null)
		{
			startingPosition = floatingObject.transform.position;
			startingRotation = floatingObject.transform.eulerAngles;
			startingActive = floatingObject.gameObject.activeSelf;
		}
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(floatingObject != null)
			{
				if(floatingObject.myRigidbody != null)
				{
					// Gravity is stored as "t" or "f". Constraints are stored as the integer of
					// the flag enum, so a combination of several frozen axes round-trips as one
					// number.
					saveObject["rbGravity"] = floatingObject.myRigidbody.useGravity ? "t" : "f";
					saveObject["rbConstraints"] = ((int)floatingObject.myRigidbody.constraints).ToString();
				}
				// This is an exact type comparison, so a subclass of FloatingObject_BridgePiece
				// would not match and would take no bridge path at all.
				if(floatingObject.GetType() == typeof(FloatingObject_BridgePiece))
				{
					FloatingObject_BridgePiece bridgePiece = floatingObject as FloatingObject_BridgePiece;
					if(bridgePiece != null)
					{
						// Identifiers are recorded only for a completed bridge that has a
						// saveable. The local position is written as "x:y:z", for example
						// "1.5:0:-2".
						if(bridgePiece.myFloatingObjectBridge != null && bridgePiece.myFloatingObjectBridge.bridgeComplete && bridgePiece.myFloatingObjectBridge.mySaveable != null)
						{
							saveObject["bridgeID"] = bridgePiece.myFloatingObjectBridge.mySaveable.uniqueId;
							saveObject["targetID"] = bridgePiece.targetPoint.uniqueId;
							saveObject["position"] = floatingObject.transform.localPosition.x
								+ ":" + floatingObject.transform.localPosition.y
								+ ":" + floatingObject.transform.localPosition.z;
						}
						else
						{
							// this means the bridge has not been completed yet
							saveObject["bridgeID"] = "null";
							// LoadMe checks for this literal "null" to treat the piece as
							// unplaced.
							saveObject["targetID"] = "null";
						}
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
			// Ignores data whose uniqueId belongs to another saveable.
			if( floatingObject != null && ((string)loadedData["uniqueId"])==uniqueId )
			{
				if(floatingObject.GetType() == typeof(FloatingObject_BridgePiece))
				{
					FloatingObject_BridgePiece bridgePiece = floatingObject as FloatingObject_BridgePiece;

					if(bridgePiece != null)
					{

						string bridgeId = loadedData["bridgeID"].Value;
						string targetId = loadedData["targetID"].Value;

						// An empty identifier or the literal "null" sends the piece back to its
						// captured starting state instead of a saved placement.
						if(string.IsNullOrEmpty(bridgeId) || bridgeId == "null")
						{
							floatingObject.transform.position = startingPosition;
							floatingObject.transform.eulerAngles = startingRotation;
							floatingObject.gameObject.SetActive(startingActive);

							if(floatingObject.myRigidbody != null)
							{
								floatingObject.myRigidbody.useGravity = loadedData["rbGravity"].Value == "t";
								floatingObject.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
								// The final constraints are the saved integer cast back to the
								// RigidbodyConstraints flags.
								floatingObject.myRigidbody.constraints = (RigidbodyConstraints)loadedData["rbConstraints"].AsInt;
							}
							// Called after the transform and rigidbody are restored, so floating
							// restarts from the restored state.
							floatingObject.ResetFloating();

						}
						else
						{
							// If the saved string is non-empty but has fewer than three parts, the
							// piece's local position becomes zero. If the string is empty, the
							// local position is left untouched.
							Vector3 pos = Vector3.zero;
							string savedPos = (string)loadedData["position"];

							if(string.IsNullOrEmpty(savedPos) == false)
							{
								string[] posSplit = savedPos.Split(new char[]{':'});

								if(posSplit.Length > 2)
								{
									pos.x = float.Parse(posSplit[0]);
									pos.y = float.Parse(posSplit[1]);
									pos.z = float.Parse(posSplit[2]);
								}
								floatingObject.transform.localPosition = pos;
							}


							// Hands over the saved bridge and target identifiers so the piece can
							// be linked back to them.
							bridgePiece.SetPuzzleReferences(bridgeId, targetId);
						}
					}
				}
				else
				{
					// For a non-bridge object, only the rigidbody settings come from the save; the
					// transform and active flag always return to the starting values.
					floatingObject.transform.position = startingPosition;
					floatingObject.transform.eulerAngles = startingRotation;
					floatingObject.gameObject.SetActive(startingActive);

					if(floatingObject.myRigidbody != null)
					{
						floatingObject.myRigidbody.useGravity = loadedData["rbGravity"].Value == "t";
						floatingObject.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
						floatingObject.myRigidbody.constraints = (RigidbodyConstraints)loadedData["rbConstraints"].AsInt;
					}
					floatingObject.ResetFloating();

				}
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}
}
