/*
 * Fills a UI list with one ItemListing per item from a prefab, and forwards the take-all and close
 * buttons to the ContainerInventory singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemList : MonoBehaviour
{
    /* define properties */
    // ^^^^^   END OF PROPERTIES   ^^^^^

    /* define accessors */
    // ^^^^^   END OF ACCESSORS    ^^^^^

    /* public variables */
    public GameObject itemListingPrefab;
    /// <summary>
    /// Parent for the listings. When it is null, this component's own transform is used, both when
    /// adding rows and when clearing them.
    /// </summary>
    public Transform listParent;
    // ^^^^^   END OF VARIABLES   ^^^^^


    /* private variables */
    // __oo__ END OF DEFINITIONS __oo__

    /* public functions */
    public void DisplayItems(List<Item> contents)
	{
        // With no prefab, nothing changes and the old listings stay.
        if (itemListingPrefab != null)
		{
            ClearListings();

            bool bFirstItem = true;
            // contents must not be null. Null entries are skipped, and a prefab without an
            // ItemListing component creates an object that is not filled in.
            foreach (Item item in contents)
            {
                if (item != null)
                {
                    ItemListing tempItemListing = Instantiate(itemListingPrefab, (listParent != null ? listParent : this.transform)).GetComponent(typeof(ItemListing)) as ItemListing;

                    if (tempItemListing != null)
					{
                        tempItemListing.SetItem(item);

                        // Only the first listing that is created gets selected, which gives
                        // keyboard or controller navigation a starting point.
                        if (bFirstItem)
                        {
                            Debug.Log("Selecting first item in list: " + tempItemListing.name, tempItemListing);
                            tempItemListing.SelectMe();
                            bFirstItem = false;
                        }
                    }                    
                }
            }
        }
	}

    public void TakeAllItems()
	{
        Debug.Log("TAKE ALL");
        Singleton<ContainerInventory>.instance.TakeAllItems();

        // The container closes after taking, whatever TakeAllItems returned.
        CloseContainer();
    }

    public void CloseContainer()
	{
        Singleton<ContainerInventory>.instance.CloseContainer();
    }
    // ^^^^^   END OF FUNCTIONS    ^^^^^

    /* private functions */
    private void ClearListings()
	{
        int childCount = (listParent != null ? listParent : this.transform).childCount;
        // Destroy is deferred to the end of the frame, so the child count and GetChild(i) stay
        // valid for the whole loop.
        for (int i = 0; i < childCount; ++i)
		{
            Destroy((listParent != null ? listParent : this.transform).GetChild(i).gameObject);
		}
	}
    // ^^^^^   END OF FUNCTIONS    ^^^^^
}
