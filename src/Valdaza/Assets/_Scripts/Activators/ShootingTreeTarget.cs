/*
 * A target that cycles through numberOfStates positions. Each ThrownObject hit that passes
 * TryActivateActivatables advances currentState by one, wrapping to 0, then asks the group
 * activator to recheck its combination. Any ThrownObject hitting it is destroyed, whether or not
 * the state changed. Reverse steps back with the same wrap.
 */
using UnityEngine;

public class ShootingTreeTarget : Activator
{
	[SerializeField]
	[Range(2,4)]
	private int numberOfStates = 2;

	[SerializeField]
	private ShootingTreeGroupActivator myGroupActivator;

	public int position
	{
		get 
		{
			return currentState;
		}
	}

	private int currentState;

	private ThrownObject projectile;

	private void OnCollisionEnter(Collision collision)
	{
		projectile = collision.gameObject.GetComponent<ThrownObject>();
		if(projectile != null)
		{
			if(TryActivateActivatables())
			{
				currentState++;
				// Example: with 3 states, hits go 0, 1, 2, then back to 0.
				if(currentState >= numberOfStates)
				{
					currentState = 0;
				}
				if(debug)
				{
					Debug.Log(string.Format("<color=blue>Changing {0} to position {1}</color>", this.name, currentState));
				}
				if(myGroupActivator != null)
				{
					myGroupActivator.CheckCombination();
				}
			}
			Destroy(projectile.gameObject);
			projectile = null;
		}
	}

	public void Reverse()
	{
		currentState--;
		// Example: with 3 states, reversing from 0 gives 2.
		if(currentState < 0)
		{
			currentState = numberOfStates - 1;
		}
		if(debug)
		{
			Debug.Log(string.Format("<color=blue>Changing {0} to position {1}</color>", this.name, currentState));
		}
		if(myGroupActivator != null)
		{
			myGroupActivator.CheckCombination();
		}
	}
}
