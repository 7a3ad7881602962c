using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An obstacle that takes hitsRemaining hits to break, firing one activatable per hit.
/// </summary>
public class Scumsnout_SmashableObstacle : MonoBehaviour {
    public float maxGetAttentionAngle = 180;

    public Collider         myColldier;
    public Rigidbody        myRigidbody;
    public ExplosionAtPoint myExplosionAtPoint;
    public Transform        movementPoint;

    public Scumsnout_AI_LighthouseChase.AttackKind attackKind;

    public List<Activatable> hitActivatables;
    public int hitsRemaining;
    private Coroutine exitWait;

    // Use this for initialization
    void Start () {
        if (hitActivatables == null) {
            hitActivatables = new List<Activatable> ();
        }

        if (myColldier == null) {
            myColldier = GetComponent (typeof (Collider)) as Collider;
        }

        if (myRigidbody == null) {
            myRigidbody = GetComponent (typeof (Rigidbody)) as Rigidbody;
        }
    }

    public bool SmashAtPoint (Vector3 newPoint) {
        // update the hits remaining
        hitsRemaining--;
        // The count is clamped at zero. Calls after breaking fire index 0 again and return true.
        if (hitsRemaining < 0) {
            hitsRemaining = 0;
        }

        // activate the activatable at the desired index if it exists
        if (hitActivatables != null && hitActivatables.Count > hitsRemaining && hitActivatables[hitsRemaining] != null) {
            hitActivatables[hitsRemaining].Activate ();
        }

        // if we ran out of hits
        if (hitsRemaining == 0) {
            // if we have an explosion effect
            if (myExplosionAtPoint != null) {
                myExplosionAtPoint.SetExplosionPosition (newPoint);
            }
            // if we have a collider
            if (myColldier != null) {
                // turn off the collider
                myColldier.enabled = false;
            }
            // turn off this script
            this.enabled = false;
            // return that the obstacle broke
            return true;
        }
        // return that hits still remain
        return false;
    }

    public void PuntAtPosition (Vector3 force, Vector3 position) {
        // if we have a rigidbody        
        if (myRigidbody != null) {
            // set it to not have constraints so it will move           
            myRigidbody.constraints = RigidbodyConstraints.None;
            // punt the object away in the direction given
            myRigidbody.AddForceAtPosition (force, position, ForceMode.Impulse);
        }

        // if we have a collider
        if (myColldier != null) {
            // turn off the collider
            myColldier.enabled = false;
        }
    }

    void OnTriggerEnter (Collider other) {
        if (other.tag == "AI") {
            Scumsnout_AI_LighthouseChase scumsnoutAI = other.GetComponent (typeof (Scumsnout_AI_LighthouseChase)) as Scumsnout_AI_LighthouseChase;
            if (scumsnoutAI != null) {
                scumsnoutAI.EnteredSmashableObstacle (this);
            }
            // Cancels a pending exit, so a brief exit and re-entry is not reported as an exit.
            if (exitWait != null) {
                StopCoroutine (exitWait);
            }
        }
    }

    private void OnTriggerExit (Collider other) {
        if (other.tag == "AI") {
            // stop the AI from hitting, so he doesnt hit extra things that haveent actually been destroyed
            Scumsnout_AI_LighthouseChase scumsnoutAI = other.GetComponent (typeof (Scumsnout_AI_LighthouseChase)) as Scumsnout_AI_LighthouseChase;
            if (scumsnoutAI != null) {
                // The exit is reported two frames later, and only if the AI has not re-entered by
                // then.
                exitWait=StartCoroutine(ExitWait (scumsnoutAI));
            }
        }
    }

    private IEnumerator ExitWait (Scumsnout_AI_LighthouseChase scumsnoutAI) {
        yield return null;
        yield return null;
        if (scumsnoutAI != null) {
            scumsnoutAI.ExitedSmashableObstacle (this);
        }
    }
}
