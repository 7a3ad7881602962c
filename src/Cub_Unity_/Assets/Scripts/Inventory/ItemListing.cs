using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row in an ItemList that represents a single Item.
/// </summary>
public class ItemListing : MonoBehaviour
{
	/* define properties */
	// ^^^^^   END OF PROPERTIES   ^^^^^

	/* define accessors */
	// ^^^^^   END OF ACCESSORS    ^^^^^

	/* public variables */
	public Text itemNameLabel;
	public Selectable myButtonSelectable;

	// ^^^^^   END OF VARIABLES   ^^^^^


	/* private variables */
	private Item myItem;
	// __oo__ END OF DEFINITIONS __oo__

	/* public functions */
	public virtual void SetItem(Item item)
	{
		// Must be called before TakeItem or PutItem, which read myItem.name.
		myItem = item;

		if (itemNameLabel != null)
		{
			itemNameLabel.text = item.name;
		}
	}


	public void TakeItem()
	{            
		if (Singleton<ContainerInventory>.instance.TakeItem(myItem.name))
		{
			// Selection moves before Destroy so focus does not stay on a removed button. It tries
			// down first, then up for the last row.
			SelectNextItem();
			// Remove from display
			Destroy(gameObject);
		}
	}

	public void PutItem()
	{
		if (Singleton<ContainerInventory>.instance.PutItem(myItem.name))
		{
			SelectNextItem();
			// Remove from display
			Destroy(gameObject);
		}
	}

    public void SelectMe()
	{
        if (myButtonSelectable != null)
        {
            myButtonSelectable.Select();
        }
    }
    // ^^^^^   END OF FUNCTIONS    ^^^^^

    /* private functions */
    private void SelectNextItem()
    {
        if (myButtonSelectable != null)
        {
            Selectable nextSelectable = myButtonSelectable.FindSelectableOnDown();

            if (nextSelectable == null)
            {
                nextSelectable = myButtonSelectable.FindSelectableOnUp();
            }

            if (nextSelectable != null)
            {
                nextSelectable.Select();
            }
        }
    }
    // ^^^^^   END OF FUNCTIONS    ^^^^^
}
