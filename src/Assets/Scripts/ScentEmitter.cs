/*
 * Switches between a far and a close particle system depending on whether the Player is inside its
 * trigger. Entering also reports this scent type to ScentManager as learned. The far system starts
 * with its renderer hidden, and the right bracket key toggles that renderer.
 */
using UnityEngine;

public class ScentEmitter : MonoBehaviour {
	public ScentManager.ScentObjectType		myScentType;
	public ParticleSystem					myFarParticleSystem;
	public ParticleSystem					myCloseParticleSystem;

	void Start () {
		if (myFarParticleSystem != null) {
		// The far system keeps emitting, but its renderer is hidden, so its particles still exist
		// while nothing is drawn.
		Renderer rend = myFarParticleSystem.GetComponent<Renderer>();
		if(rend != null) {
			rend.enabled = false;
		}
		}
		PlayerFar ();
	}
	
	void Update () {
		
		if (Input.GetKeyDown (KeyCode.RightBracket) && (myFarParticleSystem != null)) {
			Renderer rend = myFarParticleSystem.GetComponent<Renderer>();
			if(rend != null) {
					rend.enabled = !rend.enabled;
			}
		}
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
		// Learning happens on every entry, not only the first.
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
