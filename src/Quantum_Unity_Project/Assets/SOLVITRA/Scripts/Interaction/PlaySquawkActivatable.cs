/*
 * Asks the AI squawk manager, when one exists, to play a squawk at squawkLocation for the
 * configured race, behaviour and AI name.
 */
using UnityEngine;

public class PlaySquawkActivatable : Activatable
{
    protected override void VirtualActivate()
    {
        if(Singleton<AISquawkManager>.instance != null)
        {
            Singleton<AISquawkManager>.instance.PlaySquawk(squawkLocation, race, behaviour, aiName);
        }
    }

    public Transform squawkLocation;
    public AIEnum.AIRace race;
    public AIEnum.AIBehaviours behaviour;
    public string aiName;
}
