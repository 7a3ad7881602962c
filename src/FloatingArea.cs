/*
 * Per-volume surface height offset and push speed that FloatingObject averages.
 */
using UnityEngine;

public class FloatingArea : MonoBehaviour
{
	public float heightOffset;
    public float speed = 1.0f;
}
