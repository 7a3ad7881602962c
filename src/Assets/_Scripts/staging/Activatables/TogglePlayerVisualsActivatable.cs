/*
 * Alternately force-hides and unhides renderers through a distance-based toggler on each
 * activation, passing itself as the requester. A checkpoint reset undoes any hide this object
 * applied.
 */
using UnityEngine;

public class TogglePlayerVisualsActivatable : Activatable {

    [SerializeField] ToggleRendererByDistance myVisualsToggler;

    /// <summary>
    /// Records whether this object's hide request is in effect, so an unhide is only sent after a
    /// hide.
    /// </summary>
    bool hidingVisuals = false;

    void Start()
    {
        SaveManager.checkPointReset += SaveManagerOnCheckPointReset;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SaveManager.checkPointReset -= SaveManagerOnCheckPointReset;
    }

    void SaveManagerOnCheckPointReset()
    {
        if (hidingVisuals)
        {
            myVisualsToggler.UnforceHideRenderers(this);
            hidingVisuals = false;
        }
    }

    public override void Activate()
    {
        base.Activate();

        if (myVisualsToggler != null)
        {
            if (hidingVisuals)
            {
                myVisualsToggler.UnforceHideRenderers(this);
            }
            else
            {
                myVisualsToggler.ForceHideRenderers(this);
            }

            // Flipped only when a toggler is set, so activations without one leave the state
            // unchanged.
            this.hidingVisuals = !hidingVisuals;
        }
    }
}
