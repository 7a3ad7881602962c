/*
 * Swaps a bush's unsquashed model for its squashed one on activation by hiding the first and
 * showing the second; either one may be left unset.
 */
using UnityEngine;

public class SquashableBush : Activatable
{
    public GameObject unsquashedBush;
    public GameObject squashedBush;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("SquashableBush.Activate()", this);

        if (unsquashedBush != null)
            unsquashedBush.SetActive(false);

        if (squashedBush != null)
            squashedBush.SetActive(true);
    }
}
