/*
 * Runs the container screen. OpenContainer pauses the game, shows the main UI object and lists the
 * container's items in an ItemList panel while player controls are disabled; CloseContainer undoes
 * each of those steps. TakeItem, TakeAllItems and PutItem move items between the open container
 * and the PlayerInventory singleton, and return false when no container is open or nothing moved.
 * putMode decides whether the list shows the container's items or the player's. openContainer is
 * the state all of these share, so OpenContainer has to run before the transfer calls and
 * SwitchContainerMode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContainerInventory : Singleton<ContainerInventory>
{
    /* define properties */
    // ^^^^^   END OF PROPERTIES   ^^^^^

    /* define accessors */
    // ^^^^^   END OF ACCESSORS    ^^^^^

    /* public variables */
    public bool debug = false;

    /// <summary>
    /// Loads and hides panels by name. When it is null, panel switching is skipped but the rest of
    /// opening and closing still runs.
    /// </summary>
    public PanelManager myPanelManager;
    /// <summary>
    /// Root UI object. OpenContainer activates it and CloseContainer deactivates it.
    /// </summary>
    public GameObject myMainObject;

    /// <summary>
    /// The container being shown, or null when none is open. OpenContainer sets it and
    /// CloseContainer clears it.
    /// </summary>
    private Container openContainer;

    /// <summary>
    /// List and panel used by the one-argument DisplayContainerContents, which shows the
    /// container's own items.
    /// </summary>
    public ItemList containerContentsItemList;
    public string containerContentsPanelName;

    /// <summary>
    /// List and panel used in put mode, where the player's items are shown so they can be placed
    /// into the container.
    /// </summary>
    public ItemList playerContainerItemList;
    public string playerContainerPanelName;

    /// <summary>
    /// Labels refreshed by DisplayPlayerInventory. Any label left null is simply skipped.
    /// </summary>
    public Text playerFoodAmountLabel;
    public Text playerWaterAmountLabel;
    public Text playerDownAmountLabel;
    public Text playerWoodAmountLabel;

    /// <summary>
    /// True while the player's items are listed for putting. Each OpenContainer resets it to false.
    /// </summary>
    public bool putMode = false;
    /// <summary>
    /// Set true whenever a list is shown and false by CloseContainer.
    /// </summary>
    public bool inventoryOpen = false;
    // ^^^^^   END OF VARIABLES   ^^^^^


    /* private variables */
    // __oo__ END OF DEFINITIONS __oo__

    /* public functions */
    public void DisplayContainerContents(List<Item> contents)
	{
        // Sends the items to the container list and panel.
        DisplayContainerContents(contents, containerContentsItemList, containerContentsPanelName);
	}

    /// <summary>
    /// Draws the items into the given list, loads the named panel and disables six control types
    /// with this object as owner. If itemList is null, nothing happens at all, and inventoryOpen
    /// keeps its previous value.
    /// </summary>
    public void DisplayContainerContents(List<Item> contents, ItemList itemList, string itemListPanelName)
    {
        if (debug)
        {
            // A null contents list is logged as "null" instead of reading its count.
            Debug.Log("playerInventory.DisplayContainerContents(" + (contents != null ? "contents (count = " + contents.Count + ")" : "null") + ", itemList (" + (itemList != null ? "not null" : "null") + "), " + itemListPanelName + ")");
        }

        if (itemList != null)
        {
            itemList.DisplayItems(contents);

            if (myPanelManager != null)
            {
                myPanelManager.LoadPanel(itemListPanelName);
            }

            // CloseContainer re-enables controls with the same owner and the same six types. Keep
            // both lists identical, or some controls stay locked after closing.
            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[]
            {
                ControlManager.ControlType.Movement,
                ControlManager.ControlType.Interaction,
                ControlManager.ControlType.Mobility,
                ControlManager.ControlType.Tools,
                ControlManager.ControlType.Lantern,
                ControlManager.ControlType.ActiveSense
            });

            inventoryOpen = true;
        }
    }

    /// <summary>
    /// Refreshes the player's item list and the resource labels. The list is skipped when contents
    /// is null; the labels read PlayerInventory's counters and the party warmth.
    /// </summary>
    public void DisplayPlayerInventory(List<Item> contents)
    {
        if (playerContainerItemList != null && contents != null)
        {
            playerContainerItemList.DisplayItems(contents);
        }

        if (playerFoodAmountLabel != null)
        {
            playerFoodAmountLabel.text = Singleton<PlayerInventory>.instance.playerFood.ToString();
        }
        if (playerWaterAmountLabel != null)
        {
            playerWaterAmountLabel.text = Singleton<PlayerInventory>.instance.playerWater.ToString();
        }
        if (playerDownAmountLabel != null)
        {
            // The down label shows the party's warmth from PlayerAIGroupManager, not a stored
            // counter.
            playerDownAmountLabel.text = Singleton<PlayerAIGroupManager>.instance.GetPartyWarmth().ToString();
        }
        if (playerWoodAmountLabel != null)
        {
            playerWoodAmountLabel.text = Singleton<PlayerInventory>.instance.playerWood.ToString();
        }

        // Marks the inventory open even when no list was drawn.
        inventoryOpen = true;
    }


    /// <summary>
    /// If a container is already open, it is closed first. That unpauses, hides the panels,
    /// deactivates the main object and re-enables controls, so the main object and the pause are
    /// applied again afterwards. Both branches end with the main object active and the game paused.
    /// </summary>
    public void OpenContainer(Container openedContainer)
	{
        if (openContainer != null)
		{
            CloseContainer();
            myMainObject.SetActive(true);
            Singleton<PauseManager>.instance.Pause(false);
		}
        else
		{
            myMainObject.SetActive(true);
            Singleton<PauseManager>.instance.Pause(false);
        }

        // putMode is reset so every container opens on its own contents. openedContainer must not
        // be null, because its contents are read straight after.
        openContainer = openedContainer;
        putMode = false;
        DisplayContainerContents(openContainer.contents);
    }

	/// <summary>
	/// Reverses OpenContainer: it unpauses, hides all panels, releases the container, deactivates
	/// the main object and re-enables the six control types.
	/// </summary>
	public void CloseContainer()
	{
        Singleton<PauseManager>.instance.Unpause(false);

        if (myPanelManager != null)
		{
            myPanelManager.HideAllPanels();
        }
        
        if (openContainer != null)
		{
            // A container with items left is closed through Close(true). An empty one only has its
            // cursor hidden by CursorManager, which uses the container as the key.
            if (!openContainer.IsEmpty())
            {
                openContainer.Close(true);
                openContainer = null;
            }
            else
            { 
                Singleton<CursorManager>.instance.HideCursor(openContainer);
                openContainer = null;
            }
        }
        
        myMainObject.SetActive(false);
        Singleton<ControlManager>.instance.EnablePlayerControls(this, new ControlManager.ControlType[]
        {
            ControlManager.ControlType.Movement,
            ControlManager.ControlType.Interaction,
            ControlManager.ControlType.Mobility,
            ControlManager.ControlType.Tools,
            ControlManager.ControlType.Lantern,
            ControlManager.ControlType.ActiveSense
        });

        inventoryOpen = false;
    }

    /// <summary>
    /// Asks the open container for the named item. A non-null result goes to
    /// PlayerInventory.AddItem, which sends resource types to counters instead of the list.
    /// </summary>
    public bool TakeItem(string itemName)
	{
        if (openContainer != null)
		{
            Item takenItem = openContainer.TakeItem(itemName);
            if (takenItem != null)
			{
                Singleton<PlayerInventory>.instance.AddItem(takenItem);
                return true;
            }
		}

        return false;
    }

    /// <summary>
    /// Returns true whenever the container gives back a non-null list, even an empty one.
    /// </summary>
    public bool TakeAllItems()
	{
        if (openContainer != null)
		{
            List<Item> takenItems = openContainer.TakeAllItems();
            if (takenItems != null)
			{
                foreach (Item item in takenItems)
				{
                    Singleton<PlayerInventory>.instance.AddItem(item);
                }
                return true;
			}
		}
        return false;
    }

    /// <summary>
    /// Finds the first item in the player's list with a matching name, removes it from the player
    /// and adds it to the container. Only the playerInventory list is searched, so food, water and
    /// wood held as counters cannot be put this way.
    /// </summary>
    public bool PutItem(string itemName)
	{
        if (debug)
		{
            Debug.Log("PlayerInventory.PutItem(" + itemName + ")");
		}

        if (openContainer != null)
		{
            // Remove item from player inventory
            Item itemToPut = null;
            foreach (Item tempItem in Singleton<PlayerInventory>.instance.playerInventory)
			{
                if (tempItem.name == itemName)
				{
                    itemToPut = tempItem;
                    break;
				}
			}

            if (itemToPut != null)
			{
                // The item is removed from the player before being added to the container, so it
                // is never held in both.
                Singleton<PlayerInventory>.instance.RemoveItem(itemToPut);
                openContainer.AddItem(itemToPut);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With no open container, an empty list is shown, so the panel still loads with no entries.
    /// </summary>
    public void LoadContainerInventoryPanel()
	{
        if (openContainer != null)
		{
            DisplayContainerContents(openContainer.contents);
        }
        else
		{
            DisplayContainerContents(new List<Item>());
        }
	}

    public void LoadPlayerInventoryPanel()
	{
        DisplayPlayerInventory(Singleton<PlayerInventory>.instance.playerInventory);
	}

    /// <summary>
    /// Flips putMode. When true, the player's items are shown in the player container list and
    /// panel. When false, the open container's contents are shown, which needs openContainer to be
    /// set.
    /// </summary>
    public void SwitchContainerMode()
	{
        if (debug)
		{
            Debug.Log("PlayerInventory.SwitchModes()");
		}

        putMode = !putMode;

        if (putMode)
        {
            if (debug)
			{
                Debug.Log("Showing player's items");
			}

            DisplayContainerContents(Singleton<PlayerInventory>.instance.playerInventory, playerContainerItemList, playerContainerPanelName);
        }
        else
        {
            if (debug)
			{
                Debug.Log("Showing container's items");
			}

            DisplayContainerContents(openContainer.contents);
        }
	}
	// ^^^^^   END OF FUNCTIONS    ^^^^^
}
