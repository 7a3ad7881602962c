/*
 * Asks the notebook manager to reveal the map fog area with the configured ID when activated.
 */
using UnityEngine;

public class RevealMapAreaActivatable : Activatable
{
    public int mapFogIDToReveal;

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("RevealMapAreaActivatable.VirtualActivate()", this);
        }

        Singleton<NotebookManager>.instance.RevealMapArea(mapFogIDToReveal);
    }
}
