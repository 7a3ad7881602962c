/*
 * Each ActivateHighlightsAtRange call first turns off the previous set, then, unless
 * force-disabled, puts a pooled HighlightMaterialOperator on each interactable within range that
 * has renderers and can be interacted with. ForceDisabledState turns the current set off and
 * blocks new ones until ReleaseDisabledState. Operators are reused once their objects are
 * inactive; otherwise new ones are made as children of this object.
 */
using System.Collections.Generic;
using UnityEngine;

// Highlights the interactables around the player while active smelling, with a pool of highlight material operators.
public class ActivateInteractionHighlights : MonoBehaviour
{
    public HighlightMaterialOperator highlightPrefab;
    public Material highlightMaterial;

    private List<HighlightMaterialOperator> myHighlights = new List<HighlightMaterialOperator>();
    private List<HighlightMaterialOperator> activeHighlights = new List<HighlightMaterialOperator>();
    private float currentRange;
    private bool forceDisabled = false;

    private void Start()
    {
        // Registration happens only if the manager is already initialised when Start runs.
        if (Singleton<WorldspaceIconManager>.instance_Initialised)
        {
            Singleton<WorldspaceIconManager>.instance.RegisterNewPlayerHighlightScript(this);
        }
    }

    public void ActivateHighlightsAtRange(float range)
    {
        // Runs before the disabled check, so a call made while force-disabled still turns the old
        // highlights off.
        DeactivateHighlights();
        if (forceDisabled)
        {
            return;
        }

        currentRange = range;
        foreach (Interactable interactable in FindObjectsOfType<Interactable>())
        {
            float distance = Vector3.Distance(transform.position, interactable.transform.position);
            if (distance <= range && interactable.myRenderers != null && interactable.myRenderers.Length > 0 && interactable.CanBeInteractedWith())
            {
                HighlightMaterialOperator highlight = GetHighlight();
                highlight.transform.position = transform.position;
                highlight.gameObject.SetActive(true);
                // The last argument is the distance as a fraction of the range: an interactable 3
                // units away at range 6 gets 0.5.
                highlight.UpdateMeshes(interactable.myRenderers, highlightMaterial, distance / range);
                activeHighlights.Add(highlight);
            }
        }
    }

    public void DeactivateHighlights()
    {
        foreach (HighlightMaterialOperator highlight in activeHighlights)
        {
            if (highlight != null && highlight.gameObject.activeInHierarchy)
            {
                // Passes the range the current set was made with, not a new one.
                highlight.Deactivate(currentRange);
            }
        }
        activeHighlights.Clear();
    }

    public void ForceDisabledState()
    {
        forceDisabled = true;
        DeactivateHighlights();
    }

    public void ReleaseDisabledState()
    {
        forceDisabled = false;
    }

    // A free operator from the pool, or a new one
    private HighlightMaterialOperator GetHighlight()
    {
        // Drops pooled operators whose objects have been destroyed, so the loop below never
        // touches one.
        myHighlights.RemoveAll(item => item == null);
        foreach (HighlightMaterialOperator highlight in myHighlights)
        {
            // An operator whose object is still active is skipped, even after Deactivate has been
            // called on it.
            if (!highlight.gameObject.activeSelf && !activeHighlights.Contains(highlight))
            {
                return highlight;
            }
        }
        HighlightMaterialOperator newHighlight = Instantiate(highlightPrefab, transform);
        myHighlights.Add(newHighlight);
        return newHighlight;
    }
}
