/*
 * Timed stink zone: while it is active, its collider and particle emission are on, and any rat AI
 * entering the trigger is told about it. Update disables everything once duration seconds pass
 * after StartStinking.
 */
using UnityEngine;

public class StinkArea : MonoBehaviour {
    public float duration;
    public bool stinkOnStart;
    public ParticleSystem myPS;
    public Collider myCollider;
    private float startTime;
    
    // Use this for initialization
    void Start () {
        // Without stinkOnStart, the component disables itself at once, so Update only runs after
        // StartStinking re-enables it.
        if (stinkOnStart) {
            StartStinking ();
        } else {
            StopStinking ();
        }
    }
	
	// Update is called once per frame
	void Update () {
        // Example: with duration 5 and StartStinking called at t = 10, the zone shuts off on the
        // first frame after t = 15.
        if (Time.time - startTime > duration) {
            StopStinking ();
        }
	}

    public void StartStinking () {
        startTime = Time.time;
        this.enabled = true;
        if (myCollider != null) {
            myCollider.enabled = true;
        }

        if (myPS!=null) {
            var emission = myPS.emission;
            emission.enabled = true;
        }
    }

    private void StopStinking () {
        this.enabled = false;
        if (myCollider != null) {
            myCollider.enabled = false;
        }

        if (myPS != null) {
            var emission = myPS.emission;
            emission.enabled = false;
        }
    }

    private void OnTriggerEnter (Collider other) {
        if (other.tag == "AI") {
            Rat_AI ratAI = other.GetComponent (typeof(Rat_AI)) as Rat_AI;
            if (ratAI != null) {
                ratAI.EnterStinkArea (this);
            }
        }
    }
}
