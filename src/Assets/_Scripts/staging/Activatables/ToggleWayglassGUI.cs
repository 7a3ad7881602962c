/*
 * Sets the GUI-disable flag on the player's wayglass component to this inspector value when
 * activated. It assigns rather than flips, so repeated activations give the same result.
 */
using UnityEngine;

public class ToggleWayglassGUI : Activatable
{
    public bool disableWayglassGUI;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.player != null)
        {
            Wayglass wayglass = Singleton<PlayerManager>.instance.player.GetComponent<Wayglass>();
            if(wayglass != null)
            {
                wayglass.disableWayglassGUI = disableWayglassGUI;
            }
        }
    }
}
