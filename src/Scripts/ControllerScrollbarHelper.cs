/*
 * Scrolls a UI Scrollbar with a gamepad stick while KeybindsManager reports controller input. Each
 * frame it reads one axis, chosen by the stick and orientation settings, and moves the scrollbar
 * value in proportion to the stick deflection, the scroll speed and the handle size.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ControllerScrollbarHelper : MonoBehaviour
{
    public enum ScrollbarStick { LeftStick, RightStick }
    public ScrollbarStick stick = ScrollbarStick.RightStick;

    public enum ScrollbarOrientation { Verticle, Horizontal }
    private Scrollbar scrollbar;
    public ScrollbarOrientation orientation;

    /// <summary>
    /// Fraction of the handle size moved per frame when the stick is fully deflected.
    /// </summary>
    public float scrollSpeed = 0.1f;

    /// <summary>
    /// Axis reading for the current frame, overwritten before each use.
    /// </summary>
    private float input;
    private float currentVal;

    // Start is called before the first frame update
    void Start()
    {
        // Finds the Scrollbar on this object; without one, Update does nothing.
        if (scrollbar == null)
        {
            scrollbar = GetComponent<Scrollbar>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(scrollbar != null && Singleton<KeybindsManager>.instance.isController)
        {
            // LeftStick reads the Move axes and RightStick the Look axes; the default branches use
            // the Move axes.
            switch (stick)
            {
                case ScrollbarStick.LeftStick:
                    switch (orientation)
                    {
                        case ScrollbarOrientation.Verticle:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
                            break;
                        case ScrollbarOrientation.Horizontal:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveHorizontal");
                            break;
                        default:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
                            break;
                    }
                    break;
                case ScrollbarStick.RightStick:
                    switch (orientation)
                    {
                        case ScrollbarOrientation.Verticle:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical");
                            break;
                        case ScrollbarOrientation.Horizontal:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal");
                            break;
                        default:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical");
                            break;
                    }
                    break;
                default:
                    switch (orientation)
                    {
                        case ScrollbarOrientation.Verticle:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
                            break;
                        case ScrollbarOrientation.Horizontal:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveHorizontal");
                            break;
                        default:
                            input = Singleton<KeybindsManager>.instance.GetAxisValue("MoveVertical");
                            break;
                    }
                    break;
            }

            // Dead zone: readings with a magnitude of 0.05 or less are ignored, so a resting stick
            // doesn't move the scrollbar.
            if(Mathf.Abs(input) > 0.05f)
            {
                currentVal = scrollbar.value;
                // The step scales with handle size; for example input 0.5, scrollSpeed 0.1 and
                // size 0.2 give +0.01 per frame, which is then clamped to the range 0 to 1.
                currentVal += input * scrollSpeed * scrollbar.size;
                currentVal = Mathf.Clamp(currentVal, 0, 1);
                scrollbar.value = currentVal;
            }
        }
    }
}
