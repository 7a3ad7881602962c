/*
 * Sets or clears the player's movement control path on activation, through the PlayerManager
 * singleton.
 */
using UnityEngine;
using Cinemachine;

public class SetPlayerControlPath : Activatable
{
    public CinemachinePath controlPath;
    public bool unsetPath;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        // Both the manager and its playerMovement must exist, or nothing happens.
        if (Singleton<PlayerManager>.instance != null)
        {
            if ( Singleton<PlayerManager>.instance.playerMovement != null )
            {
                if (unsetPath)
                {
                    // Unsetting also passes controlPath.
                    Singleton<PlayerManager>.instance.playerMovement.UnsetControlPath(controlPath);
                }
                else
                {
                    Singleton<PlayerManager>.instance.playerMovement.SetControlPath(controlPath);
                }
            }
        }
    }
}
