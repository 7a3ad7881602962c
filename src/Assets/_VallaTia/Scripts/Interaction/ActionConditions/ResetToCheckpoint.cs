/*
 * Reloads the save manager's last checkpoint on activation, the soft one when loadSoftCheckpoint
 * is set, after optionally showing reason as a journal popup.
 */
using UnityEngine;

public class ResetToCheckpoint : Activatable
{
	public bool loadSoftCheckpoint;
	public bool displayReason;
	public string reason;

	protected override void VirtualActivate()
	{
		if (displayReason)
		{
			Singleton<JournalManager>.instance.NewPopupText(reason);
		}

		if (debug)
		{
			Debug.Log("ResetToCheckpoint.Activate()", this);
		}

		if (!loadSoftCheckpoint)
		{
			if (debug)
			{
				Debug.Log("Resetting checkpoint");
			}

			Singleton<SaveManager>.instance.LoadLastCheckpoint();
			// Logged regardless of the debug flag, with this object as context.
			Debug.Log("CHECKPOINT: ", gameObject);

		}
		else
		{
			if (debug)
			{
				Debug.Log("Resetting soft checkpoint");
			}

			Singleton<SaveManager>.instance.LoadLastSoftCheckpoint();
			Debug.Log("CHECKPOINT: ", gameObject);
		}
	}

}
