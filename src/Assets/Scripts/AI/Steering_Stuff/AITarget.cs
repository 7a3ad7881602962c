/*
 * Marks a place an AI can move to, look at or use, with a type, an importance and flags such as
 * occupied and oneUse. It can destroy itself after a countdown, and it briefly disables its
 * collider on request and after each checkpoint reset. SaveMe and LoadMe turn its state into a
 * flat JSON object of string values and back, using the required AITargetSaveable for the unique
 * ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using CMSimpleJSON;

[RequireComponent(typeof(AITargetSaveable))]
public class AITarget : MonoBehaviour
{
	public AITargetManager.AITargetType myType;
	public GameObject raycastTarget;
	public GameObject movementTarget;
	public GameObject interactionObject;
	public Collider myCollider;
	public int importance;
	public bool occupied;
	public bool oneUse;
	public bool managed;
	public bool groupMade;
	public AITargetSaveable saveable;
	public bool expiring;
	public float expireTimer;
	public bool neverExpire;	//	debugging only set to TRUE and it will override any setting that would call for it to expire
	public HidingArea hideScript;

	[Header("Overriding AI Behaviour")]
	public float overrideSpeed;
	public bool preciseLocation;
	public bool scurryTarget;
	public bool dontDeleteOnArrival;
	public bool rotateOnArrival;

	// Use this for initialization
	private void Start()
	{
		// An importance of 0 means unset, so the manager's default for the type is used; Final
		// targets keep 0.
		if (importance == 0 &&
			myType != AITargetManager.AITargetType.Final)
		{
			importance = Singleton<AITargetManager>.instance.ImportanceValueForType(myType);
		}
		if (saveable == null)
		{
			saveable = GetComponent<AITargetSaveable>();
		}
		if (saveable != null)
		{
			saveable.theTarget = this;
		}
	}

	private void OnDestroy()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// The countdown runs only while expiring is set and time remains; neverExpire pauses it
		// without clearing the timer.
		if (expiring && expireTimer > 0f && !neverExpire)
		{
			expireTimer -= Time.deltaTime;
			if (expireTimer <= 0f)
			{
				//	End the target here
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// ExpireAfter(2) destroys the game object after about two seconds of frames. A time of 0 or
	/// less never destroys it, because Update needs a positive timer.
	/// </summary>
	public void ExpireAfter(float time)
	{
		expireTimer = time;
		expiring = true;
	}

	//	he default occluder thickness of 0.125 was causing problems with my ai charging at crates, with the ray vis being able to see / detect something behind it.  This helps eliminate that problem.
	public void CycleCollider()
	{
		StartCoroutine(CycleColliderCoroutine());
	}

	/// <summary>
	/// The collider stays off until the end of the current frame and is then re-enabled; with no
	/// collider, nothing happens.
	/// </summary>
	private IEnumerator CycleColliderCoroutine()
	{
		if (myCollider != null)
		{
			myCollider.enabled = false;
			yield return new WaitForEndOfFrame();
			myCollider.enabled = true;
		}
	}

	//	For Debugging
	public string PrintMe()
	{
		return	"---AITarget---" +
				"\nPosition: " + transform.position +
				"\nMy Type: " + myType.ToString() +
				"\nImportance: " + importance +
				"\nOccupied: " + occupied.ToString() +
				"\nOne Use: " + oneUse.ToString() +
				"\nManaged: " + managed.ToString() +
				"\nExpiring: " + expiring.ToString() +
				"\nExpire Timer: " + expireTimer;
	}

	public JSONClass SaveMe()
	{
		JSONClass SAVEME = new JSONClass();
		// Any exception, such as the one thrown when no AITargetSaveable is found, is logged, and
		// the partly filled object is still returned.
		try
		{
			if (this != null)
			{
				if (saveable == null)
				{
					saveable = GetComponent(typeof(AITargetSaveable)) as AITargetSaveable;
				}
				SAVEME["UID"] = saveable.uniqueId;
				// The local position is stored as "x:y:z", and booleans are stored as "1" or "0";
				// LoadMe reads both formats back.
				SAVEME["position"] = transform.localPosition.x + ":" + transform.localPosition.y + ":" + transform.localPosition.z;
				SAVEME["myType"] = ((int)myType).ToString();
				SAVEME["importance"] = importance.ToString();
				SAVEME["occupied"] = occupied ? "1" : "0";
				SAVEME["oneUse"] = oneUse ? "1" : "0";
				SAVEME["managed"] = managed ? "1" : "0";
				SAVEME["expiring"] = expiring ? "1" : "0";
				SAVEME["expireTimer"] = expireTimer.ToString();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(
				"<color=red>" +
				"EXCEPTION ENCOUNTERED: in script " +
				GetType().ToString() +
				" on object " + name +
				" while saving: " + e.Message +
				"</color>", gameObject);
		}
		return SAVEME;
	}

	public void LoadMe(JSONNode loadedData)
	{
		LoadMe(loadedData, false);
	}

	public void LoadMe(JSONNode loadedData, bool takeUID)
	{
		try
		{
			if (saveable == null)
			{
				saveable = GetComponent(typeof(AITargetSaveable)) as AITargetSaveable;
			}
			// The stored UID is taken only when takeUID is true; the one-argument overload keeps
			// the existing ID.
			if (takeUID)
			{
				saveable.uniqueId = loadedData["UID"];
			}
			string temp = loadedData["position"];
			if (temp != null)
			{
				Vector3 _pos = Vector3.zero;
				string[] _bits = temp.Split(':');
				// If there are fewer than three parts, the position becomes zero.
				if (_bits.Length > 2)
				{
					_pos.x = float.Parse(_bits[0]);
					_pos.y = float.Parse(_bits[1]);
					_pos.z = float.Parse(_bits[2]);
				}
				transform.localPosition = _pos;
			}
			myType = (AITargetManager.AITargetType)loadedData["myType"].AsInt;
			importance = loadedData["importance"].AsInt;
			occupied = loadedData["occupied"].AsInt == 1;
			oneUse = loadedData["oneUse"].AsInt == 1;
			managed = loadedData["managed"].AsInt == 1;
			expiring = loadedData["expiring"].AsInt == 1;
			expireTimer = loadedData["expireTimer"].AsFloat;
		}
		catch (System.Exception e)
		{
			Debug.LogError(
				"<color=red>" +
				"EXCEPTION ENCOUNTERED: in script " +
				GetType().ToString() +
				" on object " + name +
				": " + e.Message +
				"</color>", gameObject);
			// Resets the type, importance, flags and timer to defaults and then rethrows, so the
			// caller still sees the exception; the position and ID keep whatever was set before
			// the failure.
			myType = AITargetManager.AITargetType.Final;
			importance = 0;
			occupied = false;
			oneUse = false;
			managed = false;
			expiring = false;
			expireTimer = 0f;
			throw e;
		}
	}

	//	Cycle the colliders so that the target works again after a checkpoint
	private void OnEnable()
	{
		SaveManager.checkPointReset += CheckpointReset;
	}

	private void OnDisable()
	{
		SaveManager.checkPointReset -= CheckpointReset;
	}

	private void CheckpointReset()
	{
		CycleCollider();
	}
}
