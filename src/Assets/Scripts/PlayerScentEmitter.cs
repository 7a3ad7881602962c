/*
 * Turns on its particle system's emission once at Start and does nothing per frame.
 */
using UnityEngine;

public class PlayerScentEmitter : MonoBehaviour {
	public ScentManager.ScentObjectType		myScentType;
	public ParticleSystem					myParticleSystem;

	void Start () {
		PlayerEnabled ();
	}
	
	void Update () {	
	}
	
	void PlayerEnabled () {
		if (myParticleSystem != null) {
			var em = myParticleSystem.emission;
			em.enabled = true;
		}
	}
}
