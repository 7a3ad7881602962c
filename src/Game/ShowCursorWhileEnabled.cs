/*
 * Requests that the cursor be shown on enable and hidden on disable, passing itself as the
 * requester each time.
 */
using UnityEngine;

public class ShowCursorWhileEnabled : MonoBehaviour
{
	private void OnEnable()
	{
		Singleton<CursorManager>.instance.ShowCursor(this);
	}

	private void OnDisable()
	{
		Singleton<CursorManager>.instance.HideCursor(this);
	}
}
