/*
 * At Start, matches the torch object and the Animator's Torch bool to the serialized torchIsActive
 * flag. ActivateTorch sets the torch object to that flag rather than to true, and DeactivateTorch
 * turns it off. Neither method touches the Animator, and both log only when showDebug is set.
 */
using UnityEngine;

public class TorchToggle : MonoBehaviour
{
	public bool showDebug;
	private const string torchBoolName = "Torch";
	[SerializeField] private bool torchIsActive;

	public Animator myAnimator;
	public GameObject myTorch;

	private void Start()
	{
		if(myAnimator == null)
		{
			myAnimator = GetComponent<Animator>();
		}
		if(myTorch != null)
		{
			myTorch.SetActive(torchIsActive);
		}
		if(myAnimator != null)
		{
			myAnimator.SetBool(torchBoolName, torchIsActive);
		}
	}

	public void ActivateTorch()
	{
		if(showDebug)
		{
			Debug.Log("Activate " + gameObject.name + "'s Torch: " + torchIsActive.ToString(), this);
		}

		if(myTorch != null && myTorch.activeSelf != torchIsActive)
		{
			myTorch.SetActive(torchIsActive);
		}
	}

	public void DeactivateTorch()
	{
		if(showDebug)
		{
			Debug.Log("Deactivate " + gameObject.name + "'s Torch: " + torchIsActive.ToString(), this);
		}
		if(myTorch != null && myTorch.activeSelf)
		{
			myTorch.SetActive(false);
		}
	}
}
