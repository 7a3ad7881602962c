/*
 * While armed through SetTrap, incapacitates objects tagged "AI" with a Rat_AI that enter this
 * trigger.
 */
using UnityEngine;

public class TrapRat : MonoBehaviour
{
	[SerializeField]
	bool trapActive;

	public void SetTrap(bool active)
	{
		trapActive = active;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (trapActive && other.tag == "AI")
		{
			Rat_AI rat = other.GetComponent<Rat_AI>();
			if (rat != null)
			{
				rat.Incapacitate();
			}
		}
	}
}
