/*
 * When activated, checks the referenced Container and, if the condition passes, activates every
 * Activatable in `myActivatables`, each with its own delay. The condition is either that the
 * container is empty or that every required name matches an item in it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ActivateOnContainerInventory : Activatable
{

    public Container myContainer;
    [FormerlySerializedAs("requiredItems")]
    public bool triggerWhenEmpty;
    public List<string> requiredItemNames;
    public List<Activatable> myActivatables;
    private bool haveAllItems;


    protected override void VirtualActivate()
    {
        if (CheckForAllItems())
        {
            if (debug)
            {
                Debug.LogError("VirtualActivate() " + this.name);
            }
            foreach (var item in myActivatables)
            {
                item.Activate();
            }
        }
    }

    private bool CheckForAllItems()
    {
        haveAllItems = true;

        // In empty mode the required names are never checked.
        if (triggerWhenEmpty && myContainer.contents.Count != 0)
        {
            haveAllItems = false;
        }

        if (myContainer != null && requiredItemNames != null)
        {
            if (!triggerWhenEmpty)
            {
                // Each name must match some item; an empty name list leaves the result true, so
                // activation passes.
                for (int i = 0; i < requiredItemNames.Count; i++)
                {
                    haveAllItems &= CheckForItem(requiredItemNames[i]);
                }
            }
        }
        return haveAllItems;
    }

    /// <summary>
    /// Compares against Item names, so two items with the same name both satisfy it and a single
    /// item can satisfy repeated names.
    /// </summary>
    private bool CheckForItem(string item)
    {
        foreach (Item containedItem in myContainer.contents)
        {
            if (containedItem.name == item)
            {
                return true;
            }
        }
        return false;
    }

}
