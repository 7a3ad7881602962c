/*
 * Fires the activatables only after a qualifying collider has stayed in contact for activationTime
 * seconds, using either trigger or collision callbacks as triggerTime selects. Enter callbacks
 * that pass CanActivate set activating and compute activateCheckTime. Each stay callback, while
 * activating and still passing CanActivate, fires once Time.time is past that deadline and clears
 * activating, so it fires one time per entry. Exit callbacks clear activating when the leaving
 * collider passes CanActivate, cancelling a pending activation. OnValidate matches the collider's
 * isTrigger flag to the chosen mode.
 */
using UnityEngine;

public class PhysicsEventDelayedActivator : Activator
{
	public string requiredTriggeringObjectTag = "Player";
	public TriggerTime triggerTime;
	public Collider requiredObject;
	/// <summary>
	/// Overwritten by every callback in the selected mode, so with several colliders present
	/// CanActivate judges whichever reported last.
	/// </summary>
	private Collider collidingObject;
	[Tooltip("The minimum amount of force required from a collision to trigger my activatables.")]
	[Min(0)]
	public bool activating;
	public float forceThreshold;

	public enum TriggerTime
	{
		OnTriggerStay,
		OnCollisionStay
	}

	private Collider validateCollider;
	/// <summary>
	/// Seconds of contact needed; with 0, the first stay callback at a later Time.time than the
	/// entry fires.
	/// </summary>
	public float activationTime;
	public float startedActivation;
	public float activateCheckTime;
	/// <summary>
	/// Only records the time of the latest stay check that passed CanActivate.
	/// </summary>
	public float currentTime;

	protected void OnValidate()
	{
		if(validateCollider == null)
		{
			validateCollider = GetComponent<Collider>();
		}

		if(triggerTime == TriggerTime.OnTriggerStay)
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
		if(triggerTime == TriggerTime.OnTriggerStay)
		{
			collidingObject = other;
			if(CanActivate())
			{
				activating = true;
				startedActivation = Time.time;
				// Example: entering at Time.time 12.0 with activationTime 1.5 sets the deadline to
				// 13.5, so a stay at 13.52 fires.
				activateCheckTime = startedActivation + activationTime;
			}
		}
	}
	protected virtual void OnTriggerStay(Collider other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnTriggerStay(" + other.name + ")", other);
		}
		if(triggerTime == TriggerTime.OnTriggerStay)
		{
			collidingObject = other;
			if(activating)
			{
				if(CanActivate())
				{
					currentTime = Time.time;
					// Strict comparison: a stay exactly at the deadline waits for a later one.
					if(activateCheckTime < Time.time)
					{
						// Cleared before firing so later stay callbacks in the same contact do
						// nothing; a fresh enter is needed to start the timer again.
						activating = false;
						TryActivateActivatables();
					}
				}
			}
		}
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnTriggerExit(" + other.name + ")", other);
		}
		if(triggerTime == TriggerTime.OnTriggerStay)
		{
			collidingObject = other;
			// Only a collider that passes the filters cancels the pending activation.
			if(CanActivate())
			{
				Debug.LogError("PhysicsEventActivator.Exited");
				activating = false;
			}
		}
	}

	protected virtual void OnCollisionEnter(Collision other)
	{
		if(debug)
		{
			Debug.Log(string.Format("{0}.PhysicsEventActivator.OnCollisionEnter({1}) with a force of: {2}", gameObject.name, other.collider.name, other.impulse.sqrMagnitude / Time.fixedDeltaTime), other.collider);
		}
		if(triggerTime == TriggerTime.OnCollisionStay)
		{
			// Same force rule as the instant activator: only a positive threshold at or above
			// squared impulse over the fixed step stops the timer starting.
			if(!(forceThreshold > 0 && forceThreshold >= other.impulse.sqrMagnitude / Time.fixedDeltaTime))
			{
				collidingObject = other.collider;
				if(CanActivate())
				{
					activating = true;
					startedActivation = Time.time;
					activateCheckTime = startedActivation + activationTime;
				}
			}
		}
	}

	protected virtual void OnCollisionExit(Collision other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnCollisionExit(" + other.collider.name + ")", other.collider);
		}
		if(triggerTime == TriggerTime.OnCollisionStay)
		{
			collidingObject = other.collider;
			if(CanActivate())
			{
				activating = false;
			}
		}
	}

	protected virtual void OnCollisionStay(Collision other)
	{
		if(debug)
		{
			Debug.Log("PhysicsEventActivator.OnCollisionStay(" + other.collider.name + ")", other.collider);
		}
		if(triggerTime == TriggerTime.OnCollisionStay)
		{
			collidingObject = other.collider;
			if(activating)
			{
				if(CanActivate())
				{
					currentTime = Time.time;
					if(activateCheckTime < Time.time)
					{
						activating = false;
						TryActivateActivatables();
					}
				}
			}
		}
	}

	protected override bool CanActivate()
	{
		if(!string.IsNullOrEmpty(requiredTriggeringObjectTag))
		{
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
			if(requiredObject != collidingObject)
			{
				return false;
			}
		}
		return base.CanActivate();
	}
}
