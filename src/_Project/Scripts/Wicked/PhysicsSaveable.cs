/*
 * Saves and restores a physics object's local position, local rotation, active state, velocity,
 * and gravity and kinematic flags. Vectors are stored as colon-joined x:y:z strings and booleans
 * as the strings "tr" or "fa", and LoadMe splits and parses them back. The transform part and the
 * rigidbody part are handled separately, so either reference may be null and only the other part
 * is saved or loaded. Start fills in physicsRoot with this object's own transform when none is
 * assigned, and SaveMe and LoadMe then use that reference.
 */
using CMSimpleJSON;
using UnityEngine;

public class PhysicsSaveable : Saveable 
{
	public Transform physicsRoot;
	public Rigidbody physicsBody;
    
	public override void Start()
    {
        base.Start();

        if(physicsRoot == null)
        {
            physicsRoot = transform;
        }
    }

    public override JSONClass SaveMe()
	{
		JSONClass jsonClass = base.SaveMe();

		try
		{
			if (physicsRoot != null)
			{
                // Values are stored in local space, so on load they apply relative to whatever
                // parent the root has then. For example, a local position of (1, 2.5, 0) becomes
                // the string "1:2.5:0".
                jsonClass["position"] = physicsRoot.transform.localPosition.x + ":" + physicsRoot.transform.localPosition.y + ":" + physicsRoot.transform.localPosition.z;
                jsonClass["rotation"] = physicsRoot.transform.localEulerAngles.x + ":" + physicsRoot.transform.localEulerAngles.y + ":" + physicsRoot.transform.localEulerAngles.z;

                if(physicsRoot.gameObject.activeSelf)
                {
                    jsonClass["enabled"] = "tr";
                }
                else
                {
                    jsonClass["enabled"] = "fa";
                }
            }

            if(physicsBody != null)
            {
                jsonClass["velocity"] = physicsBody.velocity.x + ":" + physicsBody.velocity.y + ":" + physicsBody.velocity.z;

                if (physicsBody.useGravity)
                {
                    jsonClass["useGravity"] = "tr";
                }
                else
                {
                    jsonClass["useGravity"] = "fa";
                }

                if (physicsBody.isKinematic)
                {
                    jsonClass["isKinematic"] = "tr";
                }
                else
                {
                    jsonClass["isKinematic"] = "fa";
                }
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
			// Only the transform restore is gated on the record's uniqueId matching this
			// component; the rigidbody restore further down has no such check.
			if (physicsRoot != null && (string)loadedData["uniqueId"] == uniqueId)
			{
                Vector3 position = Vector3.zero;

                // if we have rotation data
                if (loadedData["rotation"] != null)
                {
                    string[] posStr = ((string)loadedData["rotation"]).Split(':');

                    // With fewer than three parts the vector stays at zero, so a short rotation
                    // string still sets the root to zero angles instead of being skipped.
                    if (posStr.Length > 2)
                    {
                        position.x = float.Parse(posStr[0]);
                        position.y = float.Parse(posStr[1]);
                        position.z = float.Parse(posStr[2]);
                    }

                    // face the save position
                    physicsRoot.transform.localEulerAngles = position;
                }

                // Reset so the position does not inherit the rotation values when the position
                // string has fewer than three parts.
                position = Vector3.zero;

                // if we have position data
                if (loadedData["position"] != null)
                {
                    string[] posStr = ((string)loadedData["position"]).Split(':');

                    if (posStr.Length > 2)
                    {
                        position.x = float.Parse(posStr[0]);
                        position.y = float.Parse(posStr[1]);
                        position.z = float.Parse(posStr[2]);
                    }

                    // move to the save position
                    physicsRoot.localPosition = position;
                }

                // if we have a saved active bool
                if (loadedData["enabled"] != null && string.Compare(loadedData["enabled"], "tr") == 0)
                {
                    physicsRoot.gameObject.SetActive(true);
                }
                else
                {
                    physicsRoot.gameObject.SetActive(false);
                }
            }


            if (physicsBody != null)
            {
                Vector3 physicsBodyVelocity = Vector3.zero;

                // Velocity changes only when its key exists, while the gravity and kinematic flags
                // below fall back to false when their keys are missing.
                if (loadedData["velocity"] != null)
                {
                    string[] posStr = ((string)loadedData["velocity"]).Split(':');

                    if (posStr.Length > 2)
                    {
                        physicsBodyVelocity.x = float.Parse(posStr[0]);
                        physicsBodyVelocity.y = float.Parse(posStr[1]);
                        physicsBodyVelocity.z = float.Parse(posStr[2]);
                    }

                    // set the physics velocity
                    physicsBody.velocity = physicsBodyVelocity;
                }

                if (loadedData["useGravity"] != null && string.Compare(loadedData["useGravity"], "tr") == 0)
                {
                    physicsBody.useGravity = true;
                }
                else
                {
                    physicsBody.useGravity = false;
                }

                if (loadedData["isKinematic"] != null && string.Compare(loadedData["isKinematic"], "tr") == 0)
                {
                    physicsBody.isKinematic = true;
                }
                else
                {
                    physicsBody.isKinematic = false;
                }
            }
		}
		catch (System.Exception e)
		{
			throw e;
		}
	}
}
