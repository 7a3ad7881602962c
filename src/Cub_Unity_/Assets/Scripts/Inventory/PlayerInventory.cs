/*
 * Holds what the player carries: food, water and wood as integer counters, plus a list of other
 * items, while warmth is kept by PlayerAIGroupManager. AddItem sends each incoming item by type to
 * a counter, to warmth distribution, to the document manager or to the list, and RemoveItem
 * reverses this for counters and the list. DisplayPlayerInventory draws the list and counters into
 * labels, and DisplayContainerContents shows a list in a named panel while disabling player
 * controls. SaveMe and LoadMe write and read the counters and list as flat JSON keys.
 */
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PlayerInventory : Singleton<PlayerInventory>
{
    /* define properties */
    // ^^^^^   END OF PROPERTIES   ^^^^^

    /* define accessors */
    // ^^^^^   END OF ACCESSORS    ^^^^^

    /* public variables */
    public bool debug = false;

    public PanelManager myPanelManager;

    public int playerFood;
    public int playerWater;
    public int playerWood;
    /// <summary>
    /// Items that are not stored as counters. OnEnable creates it if it was serialized as null.
    /// </summary>
    public List<Item> playerInventory;

    public ItemList playerInventoryItemList;
    public string playerInventoryPanelName;

    public Text playerFoodAmountLabel;
    public Text playerWaterAmountLabel;
    public Text playerDownAmountLabel;
    public Text playerWoodAmountLabel;

    private Container openContainer;

    /// <summary>
    /// List and panel used by the one-argument DisplayContainerContents.
    /// </summary>
    public ItemList containerContentsItemList;
    public string containerContentsPanelName;

    public ItemList playerContainerItemList;
    public string playerContainerPanelName;

    public bool putMode = false;
    // ^^^^^   END OF VARIABLES   ^^^^^


    /* private variables */
    // __oo__ END OF DEFINITIONS __oo__


    /* constructors */
    protected PlayerInventory() { }

    /// <summary>
    /// Makes sure the list exists before AddItem, RemoveItem, ClearInventory's callers or LoadMe
    /// use it.
    /// </summary>
    void OnEnable() {
        if (playerInventory == null) playerInventory = new List<Item>();
    }

    private void Update()
	{

	}

    /// <summary>
    /// The list is drawn only when both the ItemList and playerInventory are set. Each label is
    /// refreshed on its own.
    /// </summary>
    public void DisplayPlayerInventory()
    {
        if (playerInventoryItemList != null && playerInventory != null)
		{
            playerInventoryItemList.DisplayItems(playerInventory);
        }

        if (playerFoodAmountLabel != null)
        {
            playerFoodAmountLabel.text = playerFood.ToString();
        }
        if (playerWaterAmountLabel != null)
        {
            playerWaterAmountLabel.text = playerWater.ToString();
        }
        if (playerDownAmountLabel != null)
        {
            playerDownAmountLabel.text = Singleton<PlayerAIGroupManager>.instance.GetPartyWarmth().ToString();
        }
        if (playerWoodAmountLabel != null)
        {
            playerWoodAmountLabel.text = playerWood.ToString();
        }
    }

    /// <summary>
    /// Only hides the inventory panel and does not re-enable any player controls.
    /// </summary>
    public void ClosePlayerInventory()
    {
        if (myPanelManager != null)
        {
            myPanelManager.HidePanel(playerInventoryPanelName);
        }
    }

    public void DisplayContainerContents(List<Item> contents)
    {
        DisplayContainerContents(contents, containerContentsItemList, containerContentsPanelName);
    }

    /// <summary>
    /// Draws the list, loads the panel and disables six control types with this object as owner.
    /// They stay disabled until EnablePlayerControls is called with the same owner. Unlike the
    /// ContainerInventory version, it records no open flag.
    /// </summary>
    public void DisplayContainerContents(List<Item> contents, ItemList itemList, string itemListPanelName)
    {
        if (debug)
        {
            Debug.Log("playerInventory.DisplayContainerContents(" + (contents != null ? "contents (count = " + contents.Count + ")" : "null") + ", itemList (" + (itemList != null ? "not null" : "null") + "), " + itemListPanelName + ")");
        }

        if (itemList != null)
        {
            itemList.DisplayItems(contents);

            if (myPanelManager != null)
            {
                myPanelManager.LoadPanel(itemListPanelName);
            }

            Singleton<ControlManager>.instance.DisablePlayerControls(this, new ControlManager.ControlType[]
            {
                ControlManager.ControlType.Movement,
                ControlManager.ControlType.Interaction,
                ControlManager.ControlType.Mobility,
                ControlManager.ControlType.Tools,
                ControlManager.ControlType.Lantern,
                ControlManager.ControlType.ActiveSense
            });
        }
    }


    /// <summary>
    /// Routes an item by type, and a null item is ignored. Example: a food item with amount 3
    /// raises playerFood from 2 to 5. Down items are handed to PlayerAIGroupManager to spread over
    /// the party. Documents are passed to FoundDocument as a new DocumentObj built from the item's
    /// document. None and any other type are added to the list.
    /// </summary>
    public void AddItem(Item newItem)
    {
        if (newItem != null)
        {
            switch (newItem.type)
            {
                case Item.ItemType.Resource_Food:
                    playerFood += newItem.amount;
                    break;
                case Item.ItemType.Resource_Water:
                    playerWater += newItem.amount;
                    break;
                case Item.ItemType.Resource_Wood:
                    playerWood += newItem.amount;
                    break;
                case Item.ItemType.Resource_Down:
                    Singleton<PlayerAIGroupManager>.instance.DistributePartyWarmth(newItem.amount);
                    break;
                case Item.ItemType.Document:
                    DocumentObj documentObj = new DocumentObj(newItem.document);
                    Singleton<PlayerDocumentManager>.instance.FoundDocument(documentObj, false);
                    break;
                default:
                    playerInventory.Add(newItem);
                    break;
            }            
        }
    }

    /// <summary>
    /// Counter types always drop by exactly one, whatever the item's amount; removing a food item
    /// with amount 3 takes playerFood from 5 to 4. Down and Document fall to the default branch,
    /// which searches backwards and removes the last list entry with the same name, not necessarily
    /// the same object.
    /// </summary>
    public void RemoveItem(Item targetItem)
    {
        if (targetItem != null)
        {
            switch (targetItem.type)
            {
                case Item.ItemType.Resource_Food:
                    playerFood--;
                    break;
                case Item.ItemType.Resource_Water:
                    playerWater--;
                    break;
                case Item.ItemType.Resource_Wood:
                    playerWood--;
                    break;
                default:
                    for (int i = playerInventory.Count - 1; i >= 0; i--)
                    {
                        if (playerInventory[i].name == targetItem.name)
                        {
                            playerInventory.RemoveAt(i);
                            break;
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Unlike the Item overload, this searches forwards, so the first entry with the matching name
    /// is removed.
    /// </summary>
    public void RemoveItem(string itemName)
    {
        for (int i = 0; i < playerInventory.Count; i++)
        {
            if (playerInventory[i].name == itemName)
            {
                RemoveItem(i);
                break;
            }
        }
    }

    /// <summary>
    /// An index outside 0 to Count-1 is ignored without error.
    /// </summary>
    public void RemoveItem(int index)
    {
        if (0 <= index && index < playerInventory.Count)
        {
            playerInventory.RemoveAt(index);
        }
    }

    public void RemoveMailItem(string itemName)
    {

    }

    public void RemoveMailItem(int index)
    {

    }

    /// <summary>
    /// Replaces the list and zeroes the three counters. Party warmth is left as it is.
    /// </summary>
    public void ClearInventory()
    {
        playerInventory = new List<Item>();

        playerFood = 0;
        playerWater = 0;
        playerWood = 0;
    }

    // Saves the current object's state into a JSON node and returns that node.
    public JSONClass SaveMe()
    {
        if (debug)
        {
            Debug.Log("PlayerInventory.SaveMe()");
        }

        // Keys written: food, water and wood, then inventoryCount, then inventory{i}item and
        // inventory{i}type for each entry. With two items that gives inventory0item,
        // inventory0type, inventory1item and inventory1type. Only the name and the enum's integer
        // value are stored, not the amount or the document.
        JSONClass nodeOut = new JSONClass();

        // Save all of the class's variables
        try
        {
            nodeOut["food"] = playerFood.ToString();
            nodeOut["water"] = playerWater.ToString();
            nodeOut["wood"] = playerWood.ToString();

            nodeOut["inventoryCount"] = playerInventory.Count.ToString();
            for (int i = 0; i < playerInventory.Count; i++)
            {
                nodeOut["inventory" + i + "item"] = playerInventory[i].name;
                int itemType = (int)playerInventory[i].type;
                nodeOut["inventory" + i + "type"] = itemType.ToString();
            }
        }
        catch (System.Exception e)
        {
            // After an exception, the partly filled node is still returned.
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + " while saving: " + e.Message + "</color>", this.gameObject);
        }

        return nodeOut;
    }

    // Loads the current object's state from the given JSON node.
    public void LoadMe(JSONNode loadedData)
    {
        if (debug)
        {
            Debug.Log("PlayerInventory.LoadMe(" + (loadedData != null ? "non-null data" : "null data") + ")");
        }

        try
        {
            // If any of the three reads throws, all three counters are reset to 0 together.
            playerFood = loadedData["food"].AsInt;
            playerWater = loadedData["water"].AsInt;
            playerWood = loadedData["wood"].AsInt;
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + " while loading: " + e.Message + "</color>", this.gameObject);
            playerFood = 0;
            playerWater = 0;
            playerWood = 0;
        }

        // Cleared before reading, so loaded data replaces the list instead of merging with it.
        // playerInventory must already exist, which OnEnable ensures.
        playerInventory.Clear();
        int inventoryCount;
        try
        {
            inventoryCount = loadedData["inventoryCount"].AsInt;
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + ": " + e.Message + " while loading</color>", this.gameObject);
            inventoryCount = 0;
        }
        // Each entry becomes a plain Item with the default amount of 1. An entry that fails is
        // logged and skipped, and the rest still load.
        for (int i = 0; i < inventoryCount; i++)
        {
            Item tempItem = new Item();
            try
            {
                tempItem.name = loadedData["inventory" + i + "item"];
                // The integer is cast back to ItemType, and the item goes straight into the list
                // without AddItem's routing, so resource-typed entries stay in the list.
                tempItem.type = (Item.ItemType)loadedData["inventory" + i + "type"].AsInt;

                playerInventory.Add(tempItem);
            }
            catch (System.Exception e)
            {
                Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + " while loading: " + e.Message + "</color>", this.gameObject);
            }
        }
    }
    // ^^^^^   END OF FUNCTIONS    ^^^^^
}
