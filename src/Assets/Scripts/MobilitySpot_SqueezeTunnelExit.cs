/*
 * Exit spot for a squeeze hole. It starts unusable and becomes ready only when SqueezeHoleMovement
 * reports that this spot is the one in position. Activating it raises a static event for
 * listeners.
 */
using UnityEngine;

public class MobilitySpot_SqueezeTunnelExit : MobilitySpot
{
    public delegate void ExitingSqueezeHole();
    public static event ExitingSqueezeHole exitingSqueezeHole;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Reset to not ready on every enable. Only an exitInPosition event naming this spot makes
        // it ready again.
        readyForUse = false;

        SqueezeHoleMovement.exitInPosition += SqueezeHoleMovement_exitInPosition;
        SqueezeHoleMovement.exitNotInPosition += SqueezeHoleMovement_exitNotInPosition;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SqueezeHoleMovement.exitInPosition -= SqueezeHoleMovement_exitInPosition;
        SqueezeHoleMovement.exitNotInPosition -= SqueezeHoleMovement_exitNotInPosition;
    }

    void SqueezeHoleMovement_exitInPosition (MobilitySpot theSpot)
    {
        // Every exit spot hears this event, so only the named spot becomes ready and all the
        // others are cleared.
        readyForUse = (theSpot == this);
    }
    void SqueezeHoleMovement_exitNotInPosition()
    {
        readyForUse = false;
    }

    public override void Activate()
    {
        base.Activate();

        Debug.Log("Tell World about my squeeze");
        if (exitingSqueezeHole != null)
        {
            exitingSqueezeHole();
        }
    }
}
