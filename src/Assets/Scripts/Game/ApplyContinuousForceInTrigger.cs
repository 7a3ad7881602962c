/*
 * Pushes rigidbodies that are inside this trigger with a steady force on every physics step.
 * Trigger enter and exit keep a list of the rigidbodies currently inside. FixedUpdate walks that
 * list, drops destroyed entries, filters by the optional whitelist, and applies forceDirection in
 * the chosen space with the chosen ForceMode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplyContinuousForceInTrigger : MonoBehaviour
{	
    public enum ForceSpace
    {
        [Tooltip("In World Space")]
        World,
        [Tooltip("Relative to this trigger")]
        Local,
        [Tooltip("Relative to the individual rigidbody")]
        Relative
    }

    public Vector3 forceDirection;
    [Tooltip("What coordinate space to apply the force in")]
    public ForceSpace forceSpace;
    public ForceMode forceMode;

    [Tooltip("Force will only be applied to these rigidbodies. Leave empty to affect all rigidbodies.")]
    public List<Rigidbody> rigidbodiesWhitelist;
    
    /// <summary>
    /// Each rigidbody is listed at most once, even when several of its colliders enter the trigger.
    /// </summary>
    private List<Rigidbody> rigidbodiesInTrigger;

    void OnEnable()
    {
		// The lists are created in OnEnable, so they exist before the first trigger or physics
		// callback.
		if(rigidbodiesWhitelist == null)
		{
			rigidbodiesWhitelist = new List<Rigidbody>();
		}
		
        if(rigidbodiesInTrigger == null)
        {
            rigidbodiesInTrigger = new List<Rigidbody>();
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if(other.attachedRigidbody != null && !rigidbodiesInTrigger.Contains(other.attachedRigidbody))
        {
            rigidbodiesInTrigger.Add(other.attachedRigidbody);
        }
    }
    
    void OnTriggerExit(Collider other)
    {
        if(rigidbodiesInTrigger.Contains(other.attachedRigidbody))
        {
            rigidbodiesInTrigger.Remove(other.attachedRigidbody);
        }
    }
    
    void FixedUpdate()
    {
        for(int a = 0; a < rigidbodiesInTrigger.Count; a++)
        {
            // A rigidbody destroyed while inside never fires an exit, so its stale entry is
            // removed here. Decrementing a keeps the element that shifted into slot a from being
            // skipped.
            if(rigidbodiesInTrigger[a] == null)
            {
                rigidbodiesInTrigger.RemoveAt(a);
                a--;
                continue;
            }
            // An empty whitelist means every rigidbody in the trigger is pushed.
            if(rigidbodiesWhitelist == null || rigidbodiesWhitelist.Count == 0 || rigidbodiesWhitelist.Contains(rigidbodiesInTrigger[a]))
            {
                if(forceSpace == ForceSpace.Relative)
                {
                    rigidbodiesInTrigger[a].AddRelativeForce(forceDirection, forceMode);
                }
                else if(forceSpace == ForceSpace.Local)
                {
                    // forceDirection is rotated by this trigger's transform, so turning the
                    // trigger turns the push. Relative, above, uses each body's own rotation
                    // instead.
                    rigidbodiesInTrigger[a].AddForce(transform.TransformDirection(forceDirection), forceMode);
                }
                else
                {
                    rigidbodiesInTrigger[a].AddForce(forceDirection, forceMode);
                }
            }
        }
    }
}
