/*
 * When a collider containing a ScentObject enters this trigger, it applies this area's scent type
 * and freshness to that object. On exit it applies them again, this time passing overrideDuration,
 * whose tooltip describes when the scent reverts.
 */
using UnityEngine;

public class OverrideScentArea : MonoBehaviour {
	public ScentManager.ScentObjectType overrideType;
	public ScentManager.ScentObjectFreshness overrideFreshness;

	[Tooltip("The duration of the scent override, in seconds.\n" +
			 "For positive values, the scent will revert after the time has passed.\n" +
			 "For a value of 0, the scent will revert immediately.\n" +
			 "For negative values, the scent will not revert until another scent override causes it to.")]
	public float overrideDuration;

	void OnTriggerEnter (Collider other){
		ScentObject so = other.GetComponentInChildren( typeof(ScentObject) ) as ScentObject;
		if (so != null) {
			so.OverrideScentType(overrideType, overrideFreshness);
		}
	}

	void OnTriggerExit (Collider other){
		ScentObject so = other.GetComponentInChildren( typeof(ScentObject) ) as ScentObject;
		if (so != null) {
			so.OverrideScentType (overrideType, overrideFreshness, overrideDuration);
		}
	}
}
