/*
 * Starts an Ink story when an item with a given name is taken out of the assigned container. It
 * uses the chapter and, if one is set, the paragraph, and passes this object's transform to
 * StartStory.
 */
using UnityEngine;

public class DialogOnLoot : MonoBehaviour {
    public bool debug;

    public Container container;
    public string itemName;

    public string inkChapter;
    public string inkParagraph;

    void OnEnable()
    {
        // The container must be assigned before enable, or no removal events are received.
        if(container != null)
        {
            container.itemRemoved += container_itemRemoved;
        }
    }

    void OnDisable()
    {
        if (container != null)
        {
            container.itemRemoved -= container_itemRemoved;
        }
    }

    void container_itemRemoved(Item removedItem)
    {
        if(container != null && removedItem.name == itemName)
        {
            if(debug)
            {
                Debug.Log(itemName + " looted from " + container);
            }

            // With no chapter set, a matching loot does nothing beyond the debug log.
            if(!string.IsNullOrEmpty(inkChapter))
            {
                if(!string.IsNullOrEmpty(inkParagraph))
                {
                    Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, transform);
                }
                else
                {
                    Singleton<DialogManager>.instance.StartStory(inkChapter, transform);
                }
            }
        }
    }
}
