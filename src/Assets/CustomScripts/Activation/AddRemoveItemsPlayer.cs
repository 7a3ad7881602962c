/*
 * Applies a list of inventory changes on activation, each entry adding or removing its item
 * through the shared PlayerInventory instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class AddRemoveItemsPlayer : Activatable
{
    public List<AddRemoveAction> myActions;

    public enum AddRemoveType
    {
        Add,
        Remove
    }

    [System.Serializable]
    public struct AddRemoveAction
    {
        public Item myItem;
        public AddRemoveType myType;
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("AddRemoveItemsFronPlayerInventory.VirtualActivate()", this);
        }
        // Entries are applied one by one in list order, with the type of each deciding the call.
        foreach (AddRemoveAction action in myActions)
        {
            if (action.myType == AddRemoveType.Add)
            {
                PlayerInventory.instance.AddItem(action.myItem);
            }
            else if (action.myType == AddRemoveType.Remove)
            {
                PlayerInventory.instance.RemoveItem(action.myItem);
            }
        }
    }
}
