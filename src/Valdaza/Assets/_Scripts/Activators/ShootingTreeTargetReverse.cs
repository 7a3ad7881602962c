/*
 * When hit by a ThrownObject, steps reverseTarget back one position if TryActivateActivatables
 * succeeds, then destroys the projectile either way.
 */
using UnityEngine;

public class ShootingTreeTargetReverse : Activator
{
	[SerializeField]
	private ShootingTreeTarget reverseTarget;

	private ThrownObject projectile;

	private void OnCollisionEnter(Collision collision)
	{
		projectile = collision.gameObject.GetComponent<ThrownObject>();
		if(projectile != null)
		{
			if(TryActivateActivatables())
			{
				reverseTarget.Reverse();
			}
			Destroy(projectile.gameObject);
			projectile = null;
		}
	}
}
