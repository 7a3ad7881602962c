/*
 * Shows an AI's awareness above its head: the icon follows a target transform, picks its sprite by
 * awareness type and fills one image with the amount. Show and Hide drive animator parameters, and
 * SetShowing calls them only when visibility actually changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AIAwarenessIcon : MonoBehaviour
{
	public enum AwarenessType
	{
		None = 0,
		Sight,
		Smell,
		Sound,
		Footprints,
		Alert,
		Lost,
		Projectile,
	}

	public Animator myAnimator;
	public Image warningFillSprite;
	public Image dangerFillSprite;
	public Image iconSprite;
	public List<Sprite> iconSprites;
	[SerializeField]
	private Transform m_targetTransform;
	public Transform targetTransform
	{
		get
		{
			return m_targetTransform;
		}
	}

	public ScreenAlignment myScreenAlignment;
	protected const string normalState = "Normal";
	protected const string hiddenState = "Hidden";
	protected bool showing = true;

	// Update is called once per frame
	private void Update()
	{
		// Without a ScreenAlignment, the icon sits 1.5 units above the target in world space;
		// otherwise positioning is left to the ScreenAlignment.
		if (myScreenAlignment == null && m_targetTransform != null)
			transform.position = m_targetTransform.position + Vector3.up * 1.5f;
	}

	public void SetTarget(Transform newTarget)
	{
		m_targetTransform = newTarget;
		if (myScreenAlignment != null)
			myScreenAlignment.myTargetTransform = newTarget;
		SetShowing(Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.AIAwarenessIndicator));
	}

	public void UpdateAwareness(AwarenessType type, float awarenessAmount)
	{
		// None hides the object but is still used as an index below, so iconSprites must follow
		// AwarenessType's order, starting at index 0.
		gameObject.SetActive(type != AwarenessType.None);

		if (type == AwarenessType.Sight || type == AwarenessType.Alert)
		{
			warningFillSprite.fillAmount = 0f;
			dangerFillSprite.fillAmount = awarenessAmount;
			iconSprite.fillAmount = 1f;	
		}
		else if (type == AwarenessType.Projectile)
		{
			warningFillSprite.fillAmount = 0f;
			dangerFillSprite.fillAmount = 1f;
			iconSprite.fillAmount = awarenessAmount;	
		}
		else
		{
			warningFillSprite.fillAmount = awarenessAmount;
			dangerFillSprite.fillAmount = 0f;
			iconSprite.fillAmount = 1f;	
		}

		iconSprite.sprite = iconSprites[(int)type];
	}

	public void UpdateAwareness(float awarenessAmount)
	{
		dangerFillSprite.fillAmount = awarenessAmount;
	}

	public void SetShowing(bool show)
	{
		if (show && !showing)
			Show();
		else if (!show && showing)
			Hide();
	}

	protected void Show()
	{
		showing = true;
		myAnimator.SetBool(hiddenState, false);
		myAnimator.SetTrigger(normalState);
	}

	protected void Hide()
	{
		showing = false;
		myAnimator.SetBool(normalState, false);
		myAnimator.SetTrigger(hiddenState);
	}
}
