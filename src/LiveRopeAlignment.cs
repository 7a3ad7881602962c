/*
 * While aligning, this transform and endPoint are turned to face each other, and rope's local z
 * scale is set to their distance; 4 units apart gives a scale of (1, 1, 4). StartAligning and
 * StopAligning switch this on and off.
 */
using UnityEngine;

public class LiveRopeAlignment : MonoBehaviour
{
	public Transform endPoint, rope;

	public bool aligning;

	private Vector3 lineScale;

	public void Start()
	{
		lineScale = Vector3.one;
	}

	private void Update()
	{
		if (aligning)
		{
			transform.LookAt(endPoint);
			endPoint.LookAt(transform);
			lineScale.z = Vector3.Distance(transform.position, endPoint.position);
			rope.localScale = lineScale;
		}
	}

	public void StartAligning()
	{
		aligning = true;
	}

	public void StopAligning()
	{
		aligning = false;
	}
}
