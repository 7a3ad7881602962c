/*
 * Adds near and far switching on Player trigger entry and exit to the overridable emitter.
 * Entering reports myScentType as learned, which is the base type even while an override is
 * active.
 */
using UnityEngine;

public class ScentEmitterTrigger : PlayerScentEmitterTrigger {
	public ParticleSystem					myFarParticleSystem;
	public ParticleSystem					myCloseParticleSystem;
	
	protected override void Start () {
			base.Start ();
			// Runs after base.Start, so overrides and texture updates from then on act on the far
			// system, which is then refreshed to match.
			myParticleSystem = myFarParticleSystem;
			UpdateScentTexture ();
			PlayerFar();
	}
	
	void OnTriggerEnter (Collider other){
		if (other.tag == "Player") {
			PlayerNear ();
		}
	}

	void OnTriggerExit (Collider other){
		if (other.tag == "Player") {
			PlayerFar ();
		}
	}

	void PlayerNear () { 
		if (myFarParticleSystem != null) {
			var em = myFarParticleSystem.emission;
			em.enabled = false;
		}
		if (myCloseParticleSystem != null) {
			var em = myCloseParticleSystem.emission;
			em.enabled = true;
		}
		Singleton<ScentManager>.instance.LearnScent (myScentType);
	}

	void PlayerFar () { 
		if (myFarParticleSystem != null) {
			var em = myFarParticleSystem.emission;
			em.enabled = true;
		}
		if (myCloseParticleSystem != null) {
			var em = myCloseParticleSystem.emission;
			em.enabled = false;
		}
	}

}
