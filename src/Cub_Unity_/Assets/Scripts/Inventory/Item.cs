using UnityEngine;

[System.Serializable]
public class Item
{
    /* define properties */
    // ^^^^^   END OF PROPERTIES   ^^^^^

    /* define accessors */
    // ^^^^^   END OF ACCESSORS    ^^^^^

    /* public variables */

    public string name;
    public ItemType type;

    /// <summary>
    /// Values are saved as ints by PlayerInventory.SaveMe. Reordering or inserting members changes
    /// what existing saves load as.
    /// </summary>
    public enum ItemType
	{
        None,
        Resource_Food,
        Resource_Water,
        Resource_Wood,
        Resource_Down,
        Document
    }

    /// <summary>
    /// Added to a counter for resource types. Other types leave it unused when added.
    /// </summary>
    public int amount = 1;

    [Tooltip("Only needed if type is document")]
    public DocumentObj document;
    // ^^^^^   END OF VARIABLES   ^^^^^


    /* private variables */
    // __oo__ END OF DEFINITIONS __oo__

    /* public functions */
    public override string ToString()
    {
        return "[Item] " + name + "\nType: " + type.ToString();
    }

    public virtual void PrintMe()
    {
        Debug.Log(this.ToString());
    }
    // ^^^^^   END OF FUNCTIONS    ^^^^^
}
