/*
 * Emits a scent whose current type can be temporarily replaced. myScentType is the base type and
 * myCurrentScentType is the one shown. Every colour and texture change goes through
 * UpdateScentTexture, which reads from ScentManager. A timed override starts a coroutine that
 * calls ResumeMyScent, and only the most recent timer is kept. ScentEmitterTrigger derives from
 * this class and reuses the same override path for its far particle system.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerScentEmitterTrigger : MonoBehaviour {
	public ScentManager.ScentObjectType		myScentType;
	public ParticleSystem					myParticleSystem;
	/// <summary>
	/// Holds the type being displayed, which differs from myScentType while an override is active.
	/// </summary>
	[SerializeField] private ScentManager.ScentObjectType myCurrentScentType;
	
	private Coroutine				resumeMyScentCoroutine;

	/// <summary>
	/// True after any override to a type other than myScentType, including None;
	/// timeScentLastAltered records when that happened.
	/// </summary>
	public	bool 					scentAltered;	
	public	float 					timeScentLastAltered;

	void OnEnable() {
		ScentManager.scentLearned += ScentLearned;
	}
	
	void OnDisable() {
		ScentManager.scentLearned -= ScentLearned;
	}

	protected virtual void Start () {
		myCurrentScentType = myScentType;
		if (myParticleSystem == null) {
			myParticleSystem = GetComponentInChildren( typeof(ParticleSystem) ) as ParticleSystem;
		}
		UpdateScentTexture ();
	}

	/// <summary>
	/// Compares against the base type, not the current one, so learning an override's type does not
	/// refresh the visuals.
	/// </summary>
	void ScentLearned (ScentManager.ScentObjectType learnedSent){
		if (learnedSent == myScentType) {
			UpdateScentTexture ();
		}
	}
	
	protected void UpdateScentTexture () {
		if (myParticleSystem != null) {
			var m = myParticleSystem.main;
			m.startColor = Singleton<ScentManager>.instance.GetColorForScentByType (myCurrentScentType);
			Renderer renderer = myParticleSystem.GetComponent<Renderer>();
			if (renderer != null) {
				// Accessing renderer.material gives this renderer its own material instance, so
				// the texture change affects only this emitter.
				renderer.material.SetTexture("_MainTex", Singleton<ScentManager>.instance.GetScentTextureForScentType(myCurrentScentType));
			}
		}
	}

	public ScentManager.ScentObjectType GetCurrentScenttype (){
		return myCurrentScentType;
	}

	public void OverrideScentType (ScentManager.ScentObjectType newType) {
		Debug.Log ("OverrideScentType with type "+newType);
		if (myParticleSystem != null) {
			var em = myParticleSystem.emission;
			// None turns emission off and leaves myCurrentScentType unchanged, so the previous
			// type's look comes back when emission is re-enabled.
			em.enabled = (newType != ScentManager.ScentObjectType.None);
		}
		if (newType != ScentManager.ScentObjectType.None) {
		myCurrentScentType = newType;
		UpdateScentTexture();
		}
		if (newType != myScentType) {
			scentAltered = true;
			timeScentLastAltered = Time.time;
		} else {
			scentAltered = false;
		}
	}
	
	public void OverrideScentType (ScentManager.ScentObjectType newType, float duration) {
		// Stops any earlier timer so only the latest timed override reverts the scent.
		if (resumeMyScentCoroutine != null) {
			StopCoroutine (resumeMyScentCoroutine);
		}
		OverrideScentType (newType);
		resumeMyScentCoroutine = StartCoroutine (ResumeMyScent (duration));
	}
	
	public void ResumeMyScent () {
		Debug.Log ("ResumeMyScent()");
		if (resumeMyScentCoroutine != null) {
			StopCoroutine (resumeMyScentCoroutine);
		}
		if (myParticleSystem != null) {
			var em = myParticleSystem.emission;
			em.enabled = true;
		}
		// Restores the base type, turns emission back on and clears scentAltered.
		myCurrentScentType = myScentType;
		UpdateScentTexture ();
		scentAltered = false;
	}
	
	IEnumerator ResumeMyScent (float waitTime) {
		yield return new WaitForSeconds (waitTime);
		ResumeMyScent ();
	}

	public void RemoveAfterDelay (float delay) {
		StartCoroutine (RemoveAfterDelayCoroutine(delay));
	}

	IEnumerator RemoveAfterDelayCoroutine (float delay) {
		yield return new WaitForSeconds(delay);
		Destroy (this.gameObject);
	}
}
