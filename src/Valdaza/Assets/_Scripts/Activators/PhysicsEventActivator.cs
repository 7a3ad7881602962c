/*
 * Fires the base Activator's activatables from the single physics callback picked by triggerTime;
 * the other three callbacks only log. Each matching callback first stores the other collider in
 * collidingObject and then calls TryActivateActivatables. The CanActivate override filters on that
 * stored collider's tag, identity and Y-rotation difference before deferring to the base check.
 * OnValidate keeps the attached collider's isTrigger flag in step with whether a trigger or a
 * collision event was chosen.
 */
using UnityEngine;

public class PhysicsEventActivator : Activator
{
	public string requiredTriggeringObjectTag = "Player";
	public TriggerTime triggerTime;
	public Collider requiredObject;
	/// <summary>
	/// Last collider reported by the selected callback and read by CanActivate; it is never
	/// cleared, so it keeps the previous collider between events.
	/// </summary>
	private Collider collidingObject;
	[Tooltip("The minimum amount of force required from a collision to trigger my activatables.")]
	[Min(0)]
	public float forceThreshold;
	[Tooltip("The minimum angle between the activator's and the colliding object's Y rotation to trigger my activatables.")]
	[Range(0, 180)]
	public float minYRotationAngle;
	[Tooltip("The maximum angle between the activator's and the colliding object's Y rotation to trigger my activatables.")]
	[Range(0, 180)]
	public float maxYRotationAngle = 180;

	public enum TriggerTime
	{
		OnTriggerEnter,
		OnTriggerExit,
		OnCollisionEnter,
		OnCollisionExit
	}

	private Collider validateCollider;
	/// <summary>
	/// Runs in the editor when values change. Trigger events need a trigger collider and collision
	/// events a non-trigger one, so isTrigger is forced to match; without a Collider on this object
	/// nothing changes.
	/// </summary>
	protected void OnValidate()
	{
		if(validateCollider == null)
		{
			validateCollider = GetComponent<Collider>();
		}

		if(triggerTime == TriggerTime.OnTriggerEnter || triggerTime == TriggerTime.OnTriggerExit)
		{
			if(validateCollider != null && !validateCollider.isTrigger)
			{
				validateCollider.isTrigger = true;
			}
		}
		else
		{
			if(validateCollider != null && validateCollider.isTrigger)
			{
				validateCollider.isTrigger = false;
			}
		}
	}

	protected override void ActivateActivatables()
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.ActivateActivatables()", this);
		}
		base.ActivateActivatables();
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnTriggerEnter(" + other.name + ")", other);
		}
		if(triggerTime == TriggerTime.OnTriggerEnter)
		{
			collidingObject = other;
			TryActivateActivatables();
		}
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnTriggerExit(" + other.name + ")", other);
		}
		if(triggerTime == TriggerTime.OnTriggerExit)
		{
			collidingObject = other;
			TryActivateActivatables();
		}
	}

	protected virtual void OnCollisionEnter(Collision other)
	{
		if(debug)
		{
			Debug.Log(string.Format("{0}.PhysicsEventActivator.OnCollisionEnter({1}) with a force of: {2}", gameObject.name, other.collider.name, other.impulse.sqrMagnitude / Time.fixedDeltaTime), other.collider);
		}
		if(triggerTime == TriggerTime.OnCollisionEnter)
		{
			// Activates unless a positive threshold is at or above the computed force, the squared
			// impulse magnitude over the fixed step. Example: impulse (3,4,0) with a 0.02 step
			// gives 25/0.02 = 1250; threshold 1000 passes, 1250 blocks, and 0 always passes.
			if(!(forceThreshold > 0 && forceThreshold >= other.impulse.sqrMagnitude / Time.fixedDeltaTime))
			{
				collidingObject = other.collider;
				TryActivateActivatables();
			}
		}
	}

	protected virtual void OnCollisionExit(Collision other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnCollisionExit(" + other.collider.name + ")", other.collider);
		}
		if(triggerTime == TriggerTime.OnCollisionExit)
		{
			collidingObject = other.collider;
			TryActivateActivatables();
		}
	}

	protected override bool CanActivate()
	{
		if(!string.IsNullOrEmpty(requiredTriggeringObjectTag))
		{
			// The tag filter applies only when a collider is stored; with none, this check passes.
			if(collidingObject != null)
			{
				if(collidingObject.tag != requiredTriggeringObjectTag)
				{
					return false;
				}
			}
		}
		if(requiredObject != null)
		{
			// Compared by identity, so a null collidingObject fails whenever requiredObject is
			// set.
			if(requiredObject != collidingObject)
			{
				return false;
			}
		}
		// The angle filter runs only when max exceeds min and the range is narrower than the full
		// 0 to 180; the defaults 0 and 180 skip it, as does min at or above max.
		if(maxYRotationAngle > minYRotationAngle)
		{
			if(maxYRotationAngle < 180 || minYRotationAngle > 0)
			{
				if(collidingObject == null)
				{
					return false;
				}
				// DeltaAngle gives the shortest signed difference in degrees, so f lies in 0 to
				// 180. Example: this at 350, other at 10 gives 20, which passes for min 0 and max
				// 30.
				float f = Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, collidingObject.transform.eulerAngles.y));
				Debug.Log(string.Format("PhysicsEventActivator checking colliding object angle ({0})", f), this);
				if(maxYRotationAngle < f)
				{
					return false;
				}
				Debug.Log("Max angle check passed");
				if(minYRotationAngle > f)
				{
					return false;
				}
				Debug.Log("Min angle check passed");
			}
		}
		return base.CanActivate();
	}
}
