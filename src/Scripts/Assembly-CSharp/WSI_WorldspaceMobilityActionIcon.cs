/*
 * Places a mobility icon in world space at its target spot each frame and shows or hides it
 * through animator parameters. Update moves the icon, then shows it only while the spot wants an
 * icon, mobility control is enabled and the mobility-icon UI type is showing. Focus and Unfocus
 * swap the sprite, size and button mask and set normalState, which Show later triggers.
 */
using UnityEngine;
using UnityEngine.UI;

public class WSI_WorldspaceMobilityActionIcon : WSI_MobilityActionIcon
{
	public GameObject buttonMask;

	public Image iconImage;

	public bool focused;

	private Vector3 offsetVector;

	public override void Update()
	{
		base.Update();
		if (targetSpot != null)
		{
			if (targetSpot.iconPositionTransform == null)
			{
				// The offset is applied along the spot's own axes, so an offset of (0, 1, 0) sits
				// one unit along the spot's up direction whatever its rotation.
				offsetVector = targetSpot.transform.right * targetSpot.iconPositionOffset.x + targetSpot.transform.up * targetSpot.iconPositionOffset.y + targetSpot.transform.forward * targetSpot.iconPositionOffset.z;
				base.transform.position = targetSpot.transform.position + offsetVector;
			}
			else
			{
				base.transform.position = targetSpot.iconPositionTransform.position;
			}
			if (showing)
			{
				// This is checked only while showing, so Hide is not fired again every frame.
				if (!targetSpot.ShowMobilityIcon() || !Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility) || !Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.MobilityIcons))
				{
					Hide();
				}
			}
			else if (targetSpot.ShowMobilityIcon() && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Mobility) && Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.MobilityIcons))
			{
				Show();
			}
		}
		else
		{
			// Without a target spot, the icon is hidden every frame.
			Hide();
		}
	}

	public override void Activate(MobilitySpot spot)
	{
		base.Activate(spot);
		if (!spot.ShowMobilityIcon())
		{
			Hide();
		}
		else
		{
			Unfocus();
		}
		// When the icon was not hidden above, Unfocus has just cleared focused, so this picks the
		// unfocused look.
		if (iconImage != null)
		{
			if (focused)
			{
				iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultInteractIconSprite;
				iconImage.rectTransform.sizeDelta = Vector2.one * 50f;
				buttonMask.SetActive(true);
			}
			else
			{
				iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultUnfocusedInteractionSprite;
				iconImage.rectTransform.sizeDelta = Vector2.one * 20f;
				buttonMask.SetActive(false);
			}
		}
	}

	protected void Show()
	{
		showing = true;
		myAnimator.SetTrigger(normalState);
	}

	protected void Hide()
	{
		showing = false;
		// All state bools are cleared before the hidden trigger so that no earlier state stays
		// set.
		myAnimator.SetBool(normalState, value: false);
		myAnimator.SetBool(completeState, value: false);
		myAnimator.SetBool(holdState, value: false);
		myAnimator.SetTrigger(hiddenState);
	}

	public void Focus()
	{
		iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultInteractIconSprite;
		iconImage.rectTransform.sizeDelta = Vector2.one * 50f;
		buttonMask.SetActive(true);
		focused = true;
		if (showing)
		{
			myAnimator.SetTrigger("Focused");
			myAnimator.SetBool("Normal", value: false);
		}
		// Show triggers normalState, so a later Show replays the focused state.
		normalState = "Focused";
	}

	public void Unfocus()
	{
		iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultUnfocusedInteractionSprite;
		iconImage.rectTransform.sizeDelta = Vector2.one * 20f;
		buttonMask.SetActive(false);
		focused = false;
		if (showing)
		{
			myAnimator.SetTrigger("Normal");
			myAnimator.SetBool("Focused", value: false);
		}
		normalState = "Normal";
	}
}
