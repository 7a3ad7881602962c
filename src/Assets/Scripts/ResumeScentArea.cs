/*
 * When a collider containing a ScentObject enters or leaves the trigger, it tells that object to
 * resume its own scent; each direction is switched on by its own flag.
 */
using UnityEngine;

public class ResumeScentArea : MonoBehaviour {
	public bool resumeOnTriggerEnter;
	public bool resumeOnTriggerExit;
	
	void OnTriggerEnter (Collider other){
		if (resumeOnTriggerEnter) {
			ScentObject so = other.GetComponentInChildren (typeof(ScentObject)) as ScentObject;
			if (so != null) {
				so.ResumeMyScent ();
			}
		}
	}
	
	void OnTriggerExit (Collider other){
		if (resumeOnTriggerExit) {
			ScentObject so = other.GetComponentInChildren (typeof(ScentObject)) as ScentObject;
			if (so != null) {
				so.ResumeMyScent ();
			}
		}
	}
}
