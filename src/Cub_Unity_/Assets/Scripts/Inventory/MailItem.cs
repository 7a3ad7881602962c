using UnityEngine;

/// <summary>
/// An Item with an ID, an origin and a destination. It is serializable, so these fields show in the
/// inspector next to Item's fields.
/// </summary>
[System.Serializable]
public class MailItem : Item
{
	/* define properties */
	// ^^^^^   END OF PROPERTIES   ^^^^^

	/* define accessors */
	// ^^^^^   END OF ACCESSORS    ^^^^^

	/* public variables */
	public int ID;

	public string origin;
	public string destination;
	// ^^^^^   END OF VARIABLES   ^^^^^


	/* private variables */
	// __oo__ END OF DEFINITIONS __oo__
}
