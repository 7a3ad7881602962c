/*
 * Keeps a world-space group icon on a Base_Sense_AI each frame, at its icon transform or at an
 * offset along the AI's own axes. It shows or hides the icon through the animator as the Grouping
 * control is enabled or disabled. Focus and Unfocus swap the sprite, its size and the button mask,
 * and set which state name Show fires next. Activate resets the icon to unfocused.
 */
using UnityEngine;
using UnityEngine.UI;

//  This is currently used only for refugees,
public class WSI_WorldspaceGroupIcon : WSI_GroupIcon
{
    public GameObject buttonMask;
    public Image iconImage;

    public bool focused;
    Vector3 offsetVector;

    public override void Update()
    {
        base.Update();

        //  This is a copy of the UIManager method, except for the test on UIManager being active.  This is because we're already inside UIManager
        if (targetAI != null)
        {
            if (targetAI.groupIconPositionTransform == null)
            {
                // The offset is in the AI's local axes: an offset of (0, 2, 0) places the icon 2
                // units along the AI's up direction, whatever way it faces.
                offsetVector = targetAI.transform.right * targetAI.groupIconPositionOffset.x + targetAI.transform.up * targetAI.groupIconPositionOffset.y + targetAI.transform.forward * targetAI.groupIconPositionOffset.z;
                transform.position = targetAI.transform.position + offsetVector;
            }
            else
            {
                transform.position = targetAI.groupIconPositionTransform.position;
            }

            if (showing)
            {
                // The showing flag makes Show and Hide fire only when the control state changes,
                // not every frame.
                if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == false)
                {
                    Hide();
                }
            }
            else if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) == true)
            {
                Show();
            }
        }
        else
        {
            // Unlike the branch above, this calls Hide on every frame while no target is set.
            Hide();
        }
    }

    public override void Activate(Base_Sense_AI refugee)
    {
        base.Activate(refugee);
        // Unfocus sets focused to false and normalState to "Normal", so Activate always leaves the
        // icon unfocused.
        Unfocus();
        if (iconImage)
        {
            if (focused)
            {
                iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultInteractIconSprite;
                iconImage.rectTransform.sizeDelta = Vector2.one * 50f;   //  Focused: default is 20, size 50
                buttonMask.SetActive(true);

            }
            else
            {
                iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultUnfocusedInteractionSprite;
                iconImage.rectTransform.sizeDelta = Vector2.one * 20f;   //  Unfocused: default is 50, size 20
                buttonMask.SetActive(false);

            }
        }
    }

    protected void Show()
    {
        showing = true;
        myAnimator.SetTrigger(normalState);    //  Show the icon through the animator
    }
    /// <summary>
    /// Clears every state bool before firing Hidden, so a stale state does not hold the animator
    /// visible.
    /// </summary>
    protected void Hide()
    {
        showing = false;
        myAnimator.SetBool(normalState, false);
        myAnimator.SetBool(completeState, false);
        myAnimator.SetBool(holdState, false);
        myAnimator.SetTrigger(hiddenState);
    }

    /// <summary>
    /// Fires Focused at once only if visible; either way normalState becomes "Focused", so a later
    /// Show fires that trigger.
    /// </summary>
    public void Focus()
    {
        iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultInteractIconSprite;
        iconImage.rectTransform.sizeDelta = Vector2.one * 50f;   //  Focused: default is 20, size 50
        buttonMask.SetActive(true);
        focused = true;
        if (showing)
        {
            myAnimator.SetTrigger("Focused");
            myAnimator.SetBool("Normal", false);
        }

        normalState = "Focused";
    }

    /// <summary>
    /// Mirror of Focus: restores the small sprite, hides the mask, and makes "Normal" the trigger
    /// Show fires.
    /// </summary>
    public void Unfocus()
    {
        iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultUnfocusedInteractionSprite;
        iconImage.rectTransform.sizeDelta = Vector2.one * 20f;   //  Unfocused: default is 50, size 20
        buttonMask.SetActive(false);
        focused = false;
        if (showing)
        {
            myAnimator.SetTrigger("Normal");
            myAnimator.SetBool("Focused", false);
        }

        normalState = "Normal";
    }
}
