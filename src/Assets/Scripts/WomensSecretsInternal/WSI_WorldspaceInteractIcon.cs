/*
 * Keeps a world-space interact icon on an Interactable each frame, at its icon transform or at an
 * offset. The offset is either fixed in world space or along the object's axes, depending on
 * useWorldspaceOffset. The icon shows only while the interactable wants it, Interaction control is
 * enabled and the InteractIcons UI type is showing. Activate hides it at once for an object that
 * cannot be interacted with and otherwise unfocuses it. Focus and Unfocus switch size, mask and
 * the state name Show fires. An interactable's overrideInteractIconSprite always takes the place
 * of the default sprites.
 */
using UnityEngine;
using UnityEngine.UI;

//  This is currently used only for interactables, as opposed to omni-devices, which will need their own work.
public class WSI_WorldspaceInteractIcon : WSI_InteractIcon
{
    public GameObject buttonMask;
    public Image iconImage;

    public bool focused;
    Vector3 offsetVector;

    public override void Update()
    {
        base.Update();

        //  This is a copy of the UIManager method, except for the test on UIManager being active.  This is because we're already inside UIManager
        if(targetInteractable != null)
        {
            if (targetInteractable.iconPositionTransform == null)
            {
                if(targetInteractable.useWorldspaceOffset)
                {
                    // World-space mode adds the offset as is; the other mode turns it with the
                    // object, so (1, 0, 0) lands on the object's right side.
                    offsetVector = targetInteractable.iconPositionOffset;
                }
                else
                {
                    offsetVector = targetInteractable.transform.right * targetInteractable.iconPositionOffset.x + targetInteractable.transform.up * targetInteractable.iconPositionOffset.y + targetInteractable.transform.forward * targetInteractable.iconPositionOffset.z;
                }
                transform.position = targetInteractable.transform.position + offsetVector;
            }
            else
            {
                transform.position = targetInteractable.iconPositionTransform.position;
            }

            if (showing)
            {                    
                // Hides when any of the three conditions fails and shows only when all hold; the
                // showing flag keeps the triggers to state changes.
                if (targetInteractable.ShowInteractIcon() == false || Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Interaction) == false || Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.InteractIcons) == false)
                {
                    Hide();
                }
            }
            else if (targetInteractable.ShowInteractIcon() == true && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Interaction) == true && Singleton<UIManager>.instance.IsUITypeShowing(UIManager.UIType.InteractIcons) == true)
            {
                Show();
            }
        }
        else
        {
            // Hides once when the target goes away, rather than every frame.
            if(showing)
            {
                Hide();
            }
        }
    }

    public override void Activate(Interactable interactable)
    {
        base.Activate(interactable);
        if (interactable.CanBeInteractedWith() == false)
        {
            // On this path Unfocus is skipped, so focused and normalState keep whatever values
            // they had.
            Hide();
        }
        else{ 
           Unfocus(interactable);
        }
        if (iconImage)
        {
            // The override branch sets only the sprite, leaving the size and mask as Unfocus or an
            // earlier call left them.
            if(interactable.overrideInteractIconSprite != null)
            {
                iconImage.sprite = interactable.overrideInteractIconSprite;
            }
            else if (focused)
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

    /// <summary>
    /// Fires the current normalState, which is "Focused" or "Normal" depending on the last Focus or
    /// Unfocus call.
    /// </summary>
    protected void Show()
    {
        if(debug)
        {
            Debug.Log("WSI_WorldspaceInteractIcon.Show", this);
        }

        showing = true;
        myAnimator.SetTrigger(normalState);    //  Show the icon through the animator
    }
    /// <summary>
    /// Resets the state bools before firing Hidden, so no leftover state keeps the animator
    /// visible.
    /// </summary>
    protected void Hide()
    {
        if (debug)
        {
            Debug.Log("WSI_WorldspaceInteractIcon.Hide", this);
        }

        showing = false;
        myAnimator.SetBool(normalState, false);
        myAnimator.SetBool(completeState, false);
        myAnimator.SetBool(holdState, false);
        myAnimator.SetTrigger(hiddenState);
    }

    /// <summary>
    /// An override sprite wins over the default focused sprite, but the size still goes to 50 and
    /// the mask is shown. If the icon is hidden, only normalState changes, so the next Show fires
    /// Focused.
    /// </summary>
    public void Focus(Interactable interactable)
    {
        if (interactable.overrideInteractIconSprite != null)
        {
            iconImage.sprite = interactable.overrideInteractIconSprite;
        }
        else
        {
            iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultInteractIconSprite;
        }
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
    /// Same sprite rule as Focus, with size 20 and the mask hidden. Activate calls it for every
    /// interactable that can be interacted with.
    /// </summary>
    public void Unfocus(Interactable interactable)
    {
        if (interactable.overrideInteractIconSprite != null)
        {
            iconImage.sprite = interactable.overrideInteractIconSprite;
        }
        else
        {
            iconImage.sprite = Singleton<WorldspaceIconManager>.instance.defaultUnfocusedInteractionSprite;
        }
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
