/*
 * Rotates this object every frame about one of its own local axes, by speed degrees per second
 * scaled by frame time. The static helper gives other code the same enum-to-axis mapping.
 */
using UnityEngine;

public class LocalSpin : MonoBehaviour
{
	public enum Axis
	{
		Vertical,
		Horizontal,
		Front
	}

	public Axis myRotationAxis = Axis.Vertical;

	public float speed;

	private Vector3 rotationAxisVector
	{
		get
		{
			if(myRotationAxis == Axis.Front)
			{
				return Vector3.forward;
			}
			else if (myRotationAxis == Axis.Horizontal)
			{
				return Vector3.right;
			}
			else if(myRotationAxis == Axis.Vertical)
			{
				return Vector3.up;
			}
			else
			{
				// Reached only for an enum value outside the three names, and gives a zero axis.
				return Vector3.zero;
			}
		}
	}

	public static Vector3 RotationAxisVector(Axis axisToConvert)
	{
		if (axisToConvert == Axis.Front)
		{
			return Vector3.forward;
		}
		else if (axisToConvert == Axis.Horizontal)
		{
			return Vector3.right;
		}
		else if (axisToConvert == Axis.Vertical)
		{
			return Vector3.up;
		}
		else
		{
			return Vector3.zero;
		}
	}

	private void Update()
	{
		// Space.Self makes the axis follow the object's current orientation rather than the world
		// axes.
		transform.Rotate(rotationAxisVector, Time.deltaTime * speed, Space.Self);
	}
}
