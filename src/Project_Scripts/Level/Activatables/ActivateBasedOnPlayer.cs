/*
 * Runs sophiaActivatables or liamActivatables depending on which character PlayerManager reports
 * for the player. Any other character, or no PlayerManager instance, runs nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using Cinemachine;

public class ActivateBasedOnPlayer : Activatable
{

    public List<Activatable> sophiaActivatables;
    public List<Activatable> liamActivatables;

    protected override void VirtualActivate()
    {

        if (debug)
        {
            Debug.Log("ActivateBasedOnPlayer.VirtualActivate()", this);
        }

        if(PlayerManager.instance != null)
        {
            // Each branch returns after its loop, so at most one list runs per activation.
            if(PlayerManager.instance.playerCharacter == PlayerManager.Character.Sophia)
            {
                for(int i = 0; i < sophiaActivatables.Count;i++)
                {
                    sophiaActivatables[i].Activate();
                }
                return;
            }
            if (PlayerManager.instance.playerCharacter == PlayerManager.Character.Liam)
            {
                for (int i = 0; i < liamActivatables.Count; i++)
                {
                    liamActivatables[i].Activate();
                }
                return;
            }
        }
    }


}
