/*
 * Reloads the last checkpoint when this object's particles hit the Player-tagged object while that
 * player's ScentObject carries one of the tracked scent types. A journal entry and a dialog
 * explain the reset, and nextValidReset enforces a 10-second cooldown between resets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResetToCheckpointSmellCollision : MonoBehaviour {
	
	public bool debug;
	
	public enum rangeType {
		player,
		ai
	};
	
	public rangeType smellType;
	
	public GameObject myParent;
	
	public float nextValidReset;
	
	/// <summary>
	/// Cooldown in seconds added to Time.time after each reset.
	/// </summary>
	float waitForNextResetCheck = 10f;

	private ParticleSystem.Particle[] allParticles;

	public List<ScentManager.ScentObjectType> scentsToTrack;

    protected List<ParticleCollisionEvent> collisionEvents;
	
	public void Start () {}
	
	protected virtual void OnParticleCollision(GameObject other) {
		if (debug) {
			Debug.Log ("Base_Smell_AI.OnParticleCollision(" + other.name + ")", other.gameObject);
		}
		if (other.tag == "Player") {
			// The ScentObject is searched from the hit object upward through its parents.
			ScentObject myObject = other.GetComponentInParent<ScentObject>();
            foreach(ScentManager.ScentObjectType t in scentsToTrack){
                if(t == myObject.myCurrentType && nextValidReset < Time.time)
                {
                    Debug.Log("Reset To Last CheckPoint");
                    // The cooldown is pushed forward inside the loop, so repeated or duplicate
                    // entries in scentsToTrack cause at most one reset per collision.
                    nextValidReset = Time.time + waitForNextResetCheck;
                    Singleton<JournalManager>.instance.NewEntry("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.", "", "Rat Smelled You");
                    Singleton<DialogBox>.instance.NewDialog("A Rat smelled your presence, make sure to stop your scent being able to go down the alley.");
                    Singleton<SaveManager>.instance.LoadLastCheckpoint();
                }
            }
		}
	}

	void InitializeIfNeeded() {
		
	}
}
