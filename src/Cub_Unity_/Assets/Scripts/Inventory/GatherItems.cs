using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a list of items assigned in the inspector. It has no behaviour of its own.
/// </summary>
public class GatherItems : MonoBehaviour
{
    public List<Item> items;
    /* define properties */
    // ^^^^^   END OF PROPERTIES   ^^^^^

    /* define accessors */
    // ^^^^^   END OF ACCESSORS    ^^^^^

    /* public variables */
    // ^^^^^   END OF VARIABLES   ^^^^^


    /* private variables */
    // __oo__ END OF DEFINITIONS __oo__
}
