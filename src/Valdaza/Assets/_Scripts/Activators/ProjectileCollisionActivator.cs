/*
 * When an object carrying a ThrownObject hits this collider, tries to fire the activatables and,
 * only if that succeeds, makes the projectile destroy itself at once.
 */
using UnityEngine;

public class ProjectileCollisionActivator : Activator
{
	private void OnCollisionEnter(Collision collision)
	{
		ThrownObject projectile = collision.gameObject.GetComponent<ThrownObject>();
		if(debug)
		{
			Debug.Log(string.Format("ProjectileCollisionActivator collided with {0}\nThrownObject Found: {1}", collision.collider.name, (projectile != null)));
		}
		if(projectile != null)
		{
			if(TryActivateActivatables())
			{
				if(debug)
				{
					Debug.Log("Activating activatables on " + name);
				}
				projectile.SelfDestructImmediate();
			}
		}
	}
}
