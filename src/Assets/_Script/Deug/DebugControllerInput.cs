/*
 * Logs, once per frame, which controller inputs are currently active, from either or both of two
 * sources chosen in the Inspector. When unityInputDebug is set, Update polls fifty legacy Input
 * Manager axes (an unnumbered joystick set plus Joy1 to Joy4, ten axes each) and reports those
 * beyond a small dead band. When cInputDebug is set, it asks KeybindsManager.instance for four
 * named axes and six named buttons instead. Each section builds its own message behind a fixed
 * header and writes to the console only if at least one line was added, so idle input produces no
 * output.
 */
using System.Text;
using UnityEngine;

public class DebugControllerInput : MonoBehaviour
{
    /// <summary>
    /// Turns on the legacy Input Manager section in Update; every axis name polled there must be
    /// defined in the project's Input Manager, since Input.GetAxis throws for a name it does not
    /// know.
    /// </summary>
    public bool unityInputDebug = false;
    /// <summary>
    /// Turns on the section that queries KeybindsManager.instance by action name rather than by raw
    /// joystick axis.
    /// </summary>
    public bool cInputDebug = false;

    /// <summary>
    /// The two sections are independent: with both flags on, one frame can emit two separate log
    /// entries, and output repeats every frame for as long as an input stays active.
    /// </summary>
    void Update()
    {
        if(unityInputDebug)
        {
            // The header is exactly 12 characters long, and the length check after the axis polls
            // relies on that count to tell whether anything was appended.
            StringBuilder stringBuilder = new StringBuilder("Unity Input:");
            // An axis is kept only if its magnitude exceeds 0.01: a reading of 0.005 or -0.01 is
            // dropped, while -0.5 is appended as a new line reading "Joy Axis 1: -0.5". The value
            // is read twice, once for the test and once for the text.
            if(Mathf.Abs(Input.GetAxis("Joy Axis 1")) > 0.01f) { stringBuilder.Append("\nJoy Axis 1: " + Input.GetAxis("Joy Axis 1")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 2")) > 0.01f) { stringBuilder.Append("\nJoy Axis 2: " + Input.GetAxis("Joy Axis 2")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 3")) > 0.01f) { stringBuilder.Append("\nJoy Axis 3: " + Input.GetAxis("Joy Axis 3")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 4")) > 0.01f) { stringBuilder.Append("\nJoy Axis 4: " + Input.GetAxis("Joy Axis 4")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 5")) > 0.01f) { stringBuilder.Append("\nJoy Axis 5: " + Input.GetAxis("Joy Axis 5")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 6")) > 0.01f) { stringBuilder.Append("\nJoy Axis 6: " + Input.GetAxis("Joy Axis 6")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 7")) > 0.01f) { stringBuilder.Append("\nJoy Axis 7: " + Input.GetAxis("Joy Axis 7")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 8")) > 0.01f) { stringBuilder.Append("\nJoy Axis 8: " + Input.GetAxis("Joy Axis 8")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 9")) > 0.01f) { stringBuilder.Append("\nJoy Axis 9: " + Input.GetAxis("Joy Axis 9")); }
            if (Mathf.Abs(Input.GetAxis("Joy Axis 10")) > 0.01f) { stringBuilder.Append("\nJoy Axis 10: " + Input.GetAxis("Joy Axis 10")); }
            // Joy1
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 1")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 1: " + Input.GetAxis("Joy1 Axis 1")); }
            // The numbered sets Joy1 to Joy4 repeat the same ten-axis pattern under their own
            // names, so each name needs its own Input Manager entry.
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 2")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 2: " + Input.GetAxis("Joy1 Axis 2")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 3")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 3: " + Input.GetAxis("Joy1 Axis 3")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 4")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 4: " + Input.GetAxis("Joy1 Axis 4")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 5")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 5: " + Input.GetAxis("Joy1 Axis 5")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 6")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 6: " + Input.GetAxis("Joy1 Axis 6")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 7")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 7: " + Input.GetAxis("Joy1 Axis 7")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 8")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 8: " + Input.GetAxis("Joy1 Axis 8")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 9")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 9: " + Input.GetAxis("Joy1 Axis 9")); }
            if (Mathf.Abs(Input.GetAxis("Joy1 Axis 10")) > 0.01f) { stringBuilder.Append("\nJoy1 Axis 10: " + Input.GetAxis("Joy1 Axis 10")); }
            // Joy2
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 1")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 1: " + Input.GetAxis("Joy2 Axis 1")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 2")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 2: " + Input.GetAxis("Joy2 Axis 2")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 3")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 3: " + Input.GetAxis("Joy2 Axis 3")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 4")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 4: " + Input.GetAxis("Joy2 Axis 4")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 5")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 5: " + Input.GetAxis("Joy2 Axis 5")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 6")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 6: " + Input.GetAxis("Joy2 Axis 6")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 7")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 7: " + Input.GetAxis("Joy2 Axis 7")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 8")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 8: " + Input.GetAxis("Joy2 Axis 8")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 9")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 9: " + Input.GetAxis("Joy2 Axis 9")); }
            if (Mathf.Abs(Input.GetAxis("Joy2 Axis 10")) > 0.01f) { stringBuilder.Append("\nJoy2 Axis 10: " + Input.GetAxis("Joy2 Axis 10")); }
            // Joy3
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 1")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 1: " + Input.GetAxis("Joy3 Axis 1")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 2")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 2: " + Input.GetAxis("Joy3 Axis 2")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 3")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 3: " + Input.GetAxis("Joy3 Axis 3")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 4")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 4: " + Input.GetAxis("Joy3 Axis 4")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 5")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 5: " + Input.GetAxis("Joy3 Axis 5")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 6")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 6: " + Input.GetAxis("Joy3 Axis 6")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 7")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 7: " + Input.GetAxis("Joy3 Axis 7")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 8")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 8: " + Input.GetAxis("Joy3 Axis 8")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 9")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 9: " + Input.GetAxis("Joy3 Axis 9")); }
            if (Mathf.Abs(Input.GetAxis("Joy3 Axis 10")) > 0.01f) { stringBuilder.Append("\nJoy3 Axis 10: " + Input.GetAxis("Joy3 Axis 10")); }
            // Joy4
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 1")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 1: " + Input.GetAxis("Joy4 Axis 1")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 2")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 2: " + Input.GetAxis("Joy4 Axis 2")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 3")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 3: " + Input.GetAxis("Joy4 Axis 3")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 4")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 4: " + Input.GetAxis("Joy4 Axis 4")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 5")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 5: " + Input.GetAxis("Joy4 Axis 5")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 6")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 6: " + Input.GetAxis("Joy4 Axis 6")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 7")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 7: " + Input.GetAxis("Joy4 Axis 7")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 8")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 8: " + Input.GetAxis("Joy4 Axis 8")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 9")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 9: " + Input.GetAxis("Joy4 Axis 9")); }
            if (Mathf.Abs(Input.GetAxis("Joy4 Axis 10")) > 0.01f) { stringBuilder.Append("\nJoy4 Axis 10: " + Input.GetAxis("Joy4 Axis 10")); }
            // 12 is the length of the "Unity Input:" header, so this is true only when at least
            // one axis line was appended; changing the header text means changing this number too.
            if (stringBuilder.Length > 12)
            {
                // Debug.Log receives the StringBuilder itself and prints its ToString result as
                // one multi-line entry.
                Debug.Log(stringBuilder);
            }
        }
        if (cInputDebug)
        {
            // Unlike the legacy section, the emptiness check below compares against this header
            // string's own length rather than a literal, so the header text can be edited without
            // touching the check.
            StringBuilder debugText = new StringBuilder("Input System Input:");
            // Axes here use the same 0.01 threshold as the legacy section, and each value is
            // fetched twice from the manager, once for the test and once for the text.
            if(Mathf.Abs(KeybindsManager.instance.GetAxisValue("LookHorizontal")) > 0.01f)
            { debugText.Append("\nLookHorizontal: " + KeybindsManager.instance.GetAxisValue("LookHorizontal")); }
            if (Mathf.Abs(KeybindsManager.instance.GetAxisValue("LookVertical")) > 0.01f)
            { debugText.Append("\nLookVertical: " + KeybindsManager.instance.GetAxisValue("LookVertical")); }
            if (Mathf.Abs(KeybindsManager.instance.GetAxisValue("MoveHorizontal")) > 0.01f)
            { debugText.Append("\nMoveHorizontal: " + KeybindsManager.instance.GetAxisValue("MoveHorizontal")); }
            if (Mathf.Abs(KeybindsManager.instance.GetAxisValue("MoveVertical")) > 0.01f)
            { debugText.Append("\nMoveVertical:" + KeybindsManager.instance.GetAxisValue("MoveVertical")); }
            // Buttons are reported by name only, with no value, whenever GetButton returns true
            // for that action; whether true means held or just pressed is decided inside
            // KeybindsManager.
            if (KeybindsManager.instance.GetButton("Interact"))
            { debugText.Append("\nInteract"); }
            if (KeybindsManager.instance.GetButton("MobilityAction"))
            { debugText.Append("\nMobilityAction"); }
            if (KeybindsManager.instance.GetButton("Dash"))
            { debugText.Append("\nDash"); }
            if (KeybindsManager.instance.GetButton("Slingshot"))
            { debugText.Append("\nSlingshot"); }
            if (KeybindsManager.instance.GetButton("FireSlingshot"))
            { debugText.Append("\nFireSlingshot"); }
            if (KeybindsManager.instance.GetButton("ActiveScent"))
            { debugText.Append("\nActiveScent"); }

            // True only when at least one axis or button line followed the header.
            if (debugText.Length > "Input System Input:".Length)
            {
                Debug.Log(debugText);
            }
        }
    }
}
