/*
 * Each frame, spins the object about its local axis at speed degrees per second, independent of
 * frame rate.
 */
using UnityEngine;

public class RotateAroundAxis : MonoBehaviour
{
	public Vector3 axis = Vector3.forward;
	public float speed;

	private void Update()
	{
		transform.rotation *= Quaternion.AngleAxis(speed * Time.deltaTime, axis);
	}
}
