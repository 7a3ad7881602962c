/*
 * Disables the listed control types while this component is enabled and re-enables them on
 * disable, passing itself to both calls.
 */
using UnityEngine;

public class DisableControlsWhileEnabled : MonoBehaviour
{
	public ControlManager.ControlType[] controlsToDisable;

	private void OnEnable()
	{
		Singleton<ControlManager>.instance.DisablePlayerControls(this, controlsToDisable);
	}

	private void OnDisable()
	{
		Singleton<ControlManager>.instance.EnablePlayerControls(this, controlsToDisable);
	}
}
