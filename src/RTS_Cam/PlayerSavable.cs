/*
 * Saves a PlayerCharacter's world position and local euler angles as colon-separated x:y:z
 * strings. LoadMe applies them only when the uniqueId matches, then turns vertical animation off,
 * restores gravity and a solid collider, and clears the animator's movement and interaction bools.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class PlayerSavable : Saveable
{
	public PlayerCharacter thePlayer;
	public Rigidbody playerRigidbody;
	public Collider playerCollider;

	public override JSONClass SaveMe()
	{
		JSONClass jsonclass = base.SaveMe();
		try
		{
			jsonclass["position"] = thePlayer.transform.position.x + ":" + thePlayer.transform.position.y + ":" + thePlayer.transform.position.z;
			// All three local angles are saved, unlike the scout saveable, which keeps only yaw.
			jsonclass["rotation"] = thePlayer.transform.localEulerAngles.x + ":" + thePlayer.transform.localEulerAngles.y + ":" + thePlayer.transform.localEulerAngles.z;
		}
		catch (Exception ex)
		{
			throw ex;
		}
		return jsonclass;
	}

	public override void LoadMe(JSONNode loadedData)
	{
		base.LoadMe(loadedData);
		try
		{
			if ((string)loadedData["uniqueId"] == uniqueId)
			{
				Vector3 parsedVector = Vector3.zero;
				string[] positionParts = ((string)loadedData["position"]).Split(new char[]
				{
					':'
				});
				// Fewer than three parts leave the vector at zero, e.g. "1:2" places the player at
				// the origin.
				if (positionParts.Length > 2)
				{
					parsedVector.x = float.Parse(positionParts[0]);
					parsedVector.y = float.Parse(positionParts[1]);
					parsedVector.z = float.Parse(positionParts[2]);
				}
				thePlayer.transform.position = parsedVector;
				// Reset between uses so a short rotation string does not inherit the position's
				// components.
				parsedVector = Vector3.zero;
				string[] rotationParts = ((string)loadedData["rotation"]).Split(new char[]
				{
					':'
				});
				if (rotationParts.Length > 2)
				{
					parsedVector.x = float.Parse(rotationParts[0]);
					parsedVector.y = float.Parse(rotationParts[1]);
					parsedVector.z = float.Parse(rotationParts[2]);
				}
				thePlayer.transform.localEulerAngles = parsedVector;
				thePlayer.m_AnimateVertically = false;
				// Gravity and a non-trigger collider are restored so the player collides and falls
				// normally after loading.
				playerRigidbody.useGravity = true;
				playerCollider.isTrigger = false;
				thePlayer.myAnimator.SetBool("Crouch", false);
				thePlayer.myAnimator.SetBool("MobilityMode", false);
				thePlayer.myAnimator.SetBool("Smelling", false);
				thePlayer.myAnimator.SetBool("OnLadder", false);
				thePlayer.myAnimator.SetBool("Pushing", false);
				thePlayer.myAnimator.SetBool("InBarrel", false);
				thePlayer.myAnimator.SetBool("OnLedge", false);
				thePlayer.myAnimator.SetBool("AtLedge", false);
				thePlayer.myAnimator.SetBool("InSqueezehole", false);
				thePlayer.myAnimator.SetBool("Cranking", false);
				thePlayer.myAnimator.SetBool("OnZipline", false);
				thePlayer.myAnimator.SetBool("OnBalance", false);
			}
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}
}
