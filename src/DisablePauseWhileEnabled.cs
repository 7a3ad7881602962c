/*
 * Blocks pausing while this component is enabled and unblocks it on disable, passing itself to
 * both calls.
 */
using UnityEngine;

public class DisablePauseWhileEnabled : MonoBehaviour
{
	private void OnEnable()
	{
		Singleton<PauseManager>.instance.BlockPause(this);
	}

	private void OnDisable()
	{
		Singleton<PauseManager>.instance.UnblockPause(this);
	}
}
