/*
 * Base class that gives subclasses empty, overridable OnEnable and OnDisable hooks.
 */
using UnityEngine;

public class MobilityArea : MonoBehaviour
{
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
