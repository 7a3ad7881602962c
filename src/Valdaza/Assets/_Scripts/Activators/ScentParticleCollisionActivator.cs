/*
 * Fires the activatables when a particle from a scent object's particle system hits this object
 * and that scent object's current type is listed in scentTypesToTrigger. The ScentObject is looked
 * for on the particle system's parent first, then on the system itself. collisionEvents is a
 * reusable buffer that is reallocated when missing or too small. Activation also requires the
 * ScentManager singleton to be initialised.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScentParticleCollisionActivator : Activator
{
	public List<ScentManager.ScentObjectType> scentTypesToTrigger;
	protected List<ParticleCollisionEvent> collisionEvents;

	protected override bool CanActivate()
	{
		return base.CanActivate();
	}

	protected override void ActivateActivatables()
	{
		if(debug)
		{
			Debug.Log("ScentParticleCollisionActivator.ActivateActivatables()", this);
		}
		base.ActivateActivatables();
	}

	void OnParticleCollision(GameObject other)
	{
		if(debug)
		{
			Debug.Log("ScentParticleCollisionActivator.OnParticleCollision(" + other.name + ")", other);
		}
		ParticleSystem part = other.GetComponent<ParticleSystem>();
		if(part != null)
		{
			ScentObject scent = part.transform.parent != null ? part.transform.parent.GetComponent<ScentObject>() : null;
			if(scent == null)
			{
				scent = part.GetComponent<ScentObject>();
			}
			if(scent != null)
			{
				if(collisionEvents == null || collisionEvents.Count < part.GetSafeCollisionEventSize())
				{
					collisionEvents = new List<ParticleCollisionEvent>(part.GetSafeCollisionEventSize());
				}

				// Returns how many collisions with this GameObject were recorded; zero means no
				// particle reached it.
				if(part.GetCollisionEvents(gameObject, collisionEvents) > 0)
				{
					if(Singleton<ScentManager>.instance_Initialised)
					{
						if(debug)
						{
							Debug.Log("ScentParticleCollisionActivator got hit by a particle from a scent object of type: " + scent.myCurrentType, this);
						}
						// A null list never triggers.
						if(scentTypesToTrigger != null)
						{
							if(scentTypesToTrigger.Contains(scent.myCurrentType))
							{
								TryActivateActivatables();
							}
						}
					}
				}
			}
		}
	}

}
