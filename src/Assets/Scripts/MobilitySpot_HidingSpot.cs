/*
 * Hiding spot that, after the base activation, fires every listed Activatable and toggles its own
 * collider. The scent and camera fields are not read by this class.
 */
using UnityEngine;
using System.Collections.Generic;
using Cinemachine;

public class MobilitySpot_HidingSpot : MobilitySpot
{

    public bool replaceScent;
    [Tooltip("The duration of the scent override, in seconds.\nFor positive values, the scent will revert after the time has passed.\nFor a value of 0, the scent will revert immediately.\nFor negative values, the scent will not revert until another scent override causes it to.")]
    public float duration;
    public ScentManager.ScentObjectType scentReplaceType;
    public ScentManager.ScentObjectFreshness scentReplaceFreshness;
    public CinemachineVirtualCameraBase hidingCamera;
    public List<Activatable> activateOnUse;
    public Collider myCollider;
    /// <summary>
    /// Records whether the collider is enabled at Awake. Only a collider that started enabled is
    /// ever toggled, so one that starts disabled stays untouched.
    /// </summary>
    bool colliderStartsOn;

    void Awake()
    {
        if (myCollider != null)
        {
            colliderStartsOn = myCollider.enabled;
        }
    }

    public override void Activate()
    {
        base.Activate();
        if (activateOnUse != null)
        {
            for (int i = 0; i < activateOnUse.Count; i++)
            {
                activateOnUse[i].Activate();
            }
        }
        if (myCollider != null && colliderStartsOn)
        {
            // Flips rather than sets, so successive activations switch the collider off and on in
            // turn.
            myCollider.enabled = !myCollider.enabled;
        }
    }
}
