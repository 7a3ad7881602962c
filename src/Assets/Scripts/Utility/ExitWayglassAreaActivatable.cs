/*
 * Runs the base activation, then makes the assigned wayglass area exit, if one is set.
 */
using UnityEngine;

public class ExitWayglassAreaActivatable : Activatable
{
    public WayglassArea wayglassAreaToExit;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (wayglassAreaToExit != null)
        {
            wayglassAreaToExit.ExitWayglassArea();
        }
    }
}
