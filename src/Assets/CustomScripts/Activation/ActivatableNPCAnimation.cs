/*
 * When activated, makes the referenced NPC either wave once or do its generic interaction,
 * depending on the chosen action.
 */
using UnityEngine;

public class ActivatableNPCAnimation : Activatable {
    [SerializeField]
    protected NPCAnimation myNPC;
    /// <summary>
    /// The members are 1 and 3, so a field left at its default of 0 matches no case and the default
    /// branch does nothing.
    /// </summary>
    public enum NPCAction
    {
        Wave = 1,
        Interact = 3
    }

    public NPCAction actionToDo;

    protected override void VirtualActivate() {
        base.VirtualActivate();
        if (myNPC != null)
        {
            switch (actionToDo)
            {
                case NPCAction.Wave:
                    myNPC.WaveOnce();
                    break;
                case NPCAction.Interact:
                    myNPC.GenericInteract();
                    break;
                default:
                    break;
            }
        }

    }
}
