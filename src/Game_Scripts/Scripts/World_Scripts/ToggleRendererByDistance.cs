/*
 * Hides a set of renderers while a target, the main camera unless one is assigned, is within
 * minimumDistance of this object's position plus personalOffset, and shows them again once it is
 * farther. Other behaviours can register through ForceHideRenderers to keep them hidden whatever
 * the distance, until all of them have unregistered. currentlyEnabled records the last state
 * written, so renderers are touched only when that state changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleRendererByDistance : MonoBehaviour
{
    public bool printDebug;
    public Transform TargetToHideFrom;
    public Vector3 personalOffset;

    public float minimumDistance;
    public List<Renderer> myRenderers;
    [HideInInspector]
    public List<MeshRenderer> myMRs;
    [HideInInspector]
    public List<SkinnedMeshRenderer> mySMRs;

    private bool currentlyEnabled;
    private float currentDistance;

    [SerializeField]
    protected List<MonoBehaviour> forceHideBehaviours;

    public void Start()
    {
        if (TargetToHideFrom == null)
        {
            TargetToHideFrom = Camera.main.transform;
        }

        // The starting state comes from the first entry of the first non-empty list, checked in
        // this order; with none, the renderers are treated as hidden.
        if (myRenderers != null && myRenderers.Count > 0 && myRenderers[0] != null)
        {
            currentlyEnabled = myRenderers[0].enabled;
        }
        else if (myMRs != null && myMRs.Count > 0 && myMRs[0] != null)
        {
            currentlyEnabled = myMRs[0].enabled;
        }
        else if (mySMRs != null && mySMRs.Count > 0 && mySMRs[0] != null)
        {
            currentlyEnabled = mySMRs[0].enabled;
        }
        else
        {
            currentlyEnabled = false;
        }

        // Each run starts with an empty force-hide set.
        forceHideBehaviours = new List<MonoBehaviour>();
    }

    public void LateUpdate()
    {
        // Any registered caller hides the renderers once and skips the distance check entirely.
        if (forceHideBehaviours != null && forceHideBehaviours.Count > 0)
        {
            if (currentlyEnabled)
            {
                ToggleRenderers(false);
            }

            return;
        }

        currentDistance = Vector3.Distance(TargetToHideFrom.position, this.transform.position + personalOffset);

        // One threshold both ways: with minimumDistance 2, a distance of 2 or less hides and 2.5
        // shows again.
        if (currentlyEnabled)
        {
            if (currentDistance <= minimumDistance)
            {
                ToggleRenderers(false);
            }
        }
        else
        {
            if (currentDistance > minimumDistance)
            {
                ToggleRenderers(true);
            }
        }
    }

    public void ToggleRenderers(bool newState)
    {
        // All three lists get the same state, and null entries are skipped.
        currentlyEnabled = newState;

        if (myRenderers != null && myRenderers.Count > 0)
        {
            foreach(Renderer r in myRenderers)
            {
                if (r != null)
                {
                    r.enabled = currentlyEnabled;

                    if (printDebug)
                    {
                        Debug.Log("Desired enabled state for " + r.gameObject.name + ": " + currentlyEnabled.ToString() + " Actual enabled state: " + r.enabled.ToString(), r);
                    }
                }
            }
        }

        if (myMRs != null && myMRs.Count > 0)
        {
            foreach (Renderer r in myMRs)
            {
                if (r != null)
                {
                    r.enabled = currentlyEnabled;
                }
            }

        }

        if (mySMRs != null && mySMRs.Count > 0)
        {
            foreach (Renderer r in mySMRs)
            {
                if (r != null)
                {
                    r.enabled = currentlyEnabled;
                }
            }

        }
    }

    public void ForceHideRenderers(MonoBehaviour caller)
    {
        if (forceHideBehaviours != null)
        {
            // Duplicates are ignored, so a single UnforceHideRenderers call from the same caller
            // releases its hold.
            if (!forceHideBehaviours.Contains(caller))
            {
                forceHideBehaviours.Add(caller);
            }
        }
    }

    public void UnforceHideRenderers(MonoBehaviour caller)
    {
        if (forceHideBehaviours != null)
        {
            if (forceHideBehaviours.Contains(caller))
            {
                forceHideBehaviours.Remove(caller);
            }
        }
    }
}
