/*
 * Entrance spot that, after the base activation, announces its SqueezeSpace to any listener
 * through a static event.
 */
using UnityEngine;

public class MobilitySpot_SqueezeTunnelEntrance : MobilitySpot
{

    public SqueezeSpace mySqueezeSpace;

    public delegate void EnteringSqueezeHole(SqueezeSpace theSqueezeSpace);
    public static event EnteringSqueezeHole enteringSqueezeHole;

    public override void Activate()
    {
        base.Activate();

        Debug.Log("Tell World about my squeeze");
        // Nothing is raised when no space is assigned or nobody has subscribed.
        if(mySqueezeSpace != null && enteringSqueezeHole != null)
        {
            enteringSqueezeHole(mySqueezeSpace);
        }
    }
}
