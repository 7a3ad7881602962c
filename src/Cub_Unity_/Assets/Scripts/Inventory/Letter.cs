using UnityEngine;

/// <summary>
/// A MailItem subtype that carries its own private sourcePath.
/// </summary>
public class Letter : MailItem
{
	/* public variables */
	// ^^^^^   END OF VARIABLES   ^^^^^


	/* private variables */
	private string sourcePath;
	// __oo__ END OF DEFINITIONS __oo__
}
