/*
 * Ties one container event to the activator. OnEnable subscribes the handler that containerEvent
 * selects, OnDisable removes the same one, and each handler calls TryActivateActivatables. Item
 * events can be narrowed to one item name.
 */
using UnityEngine;

public class ContainerEventActivator : Activator
{
    public Container myContainer;
    public enum ContainerEvent { Open, Close, AddItem, RemoveItem }
    /// <summary>
    /// Must stay unchanged while the component is enabled, because OnDisable unsubscribes whichever
    /// event it names at that moment.
    /// </summary>
    public ContainerEvent containerEvent;

    /// <summary>
    /// Null or empty matches every item; otherwise the item's name must equal this exactly and
    /// case-sensitively, so "key" does not match "Key".
    /// </summary>
    public string addRemoveItemName;

    private void OnEnable()
    {
        if (myContainer != null)
        {
            // With no container assigned, nothing is subscribed.
            switch (containerEvent)
            {
                case ContainerEvent.Open:
                    myContainer.containerOpened += MyContainer_containerOpened;
                    break;
                case ContainerEvent.Close:
                    myContainer.containerClosed += MyContainer_containerClosed;
                    break;
                case ContainerEvent.AddItem:
                    myContainer.itemAdded += MyContainer_itemAdded;
                    break;
                case ContainerEvent.RemoveItem:
                    myContainer.itemRemoved += MyContainer_itemRemoved;
                    break;
            }
        }
    }

    private void OnDisable()
    {
        if (myContainer != null)
        {
            switch (containerEvent)
            {
                case ContainerEvent.Open:
                    myContainer.containerOpened -= MyContainer_containerOpened;
                    break;
                case ContainerEvent.Close:
                    myContainer.containerClosed -= MyContainer_containerClosed;
                    break;
                case ContainerEvent.AddItem:
                    myContainer.itemAdded -= MyContainer_itemAdded;
                    break;
                case ContainerEvent.RemoveItem:
                    myContainer.itemRemoved -= MyContainer_itemRemoved;
                    break;
            }
        }
    }

    private void MyContainer_containerOpened()
    {
        TryActivateActivatables();
    }

    private void MyContainer_containerClosed()
    {
        TryActivateActivatables();
    }

    private void MyContainer_itemAdded(Item addedItem)
    {
        if (string.IsNullOrEmpty(addRemoveItemName) ||
            addedItem.name == addRemoveItemName)
        {
            TryActivateActivatables();
        }
    }

    private void MyContainer_itemRemoved(Item removedItem)
    {
        if (string.IsNullOrEmpty(addRemoveItemName) ||
            removedItem.name == addRemoveItemName)
        {
            TryActivateActivatables();
        }
    }
}
