/*
 * Turns look input into axis input for a Cinemachine free-look camera each frame. Settings events
 * set the inversion and the axis max speeds, and cursor events track whether the cursor is hidden.
 * Update reads mouse or controller look axes only while camera control is enabled. It shrinks the
 * values by a curve when the camera is pulled in closer than its orbit, then writes them negated
 * into the free-look axes. Both OnEnable and settingsLoaded push the stored settings through the
 * same change handler.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Converts the Unity Input under a classic keyboard & mouse scheme to a Cinemachine Free Look controller
/// </summary>
public class CInputToCMachineInput : MonoBehaviour
{
    public bool debug;
    public CinemachineFreeLook myCameraController = default;
    public bool controllerInvertY = true;
    public bool controllerInvertX = true;
    public bool lockMouseCursor = true;
    public ThirdPersonCamera.CameraMode myCameraMode;

    /// <summary>
    /// The 0 to 100 sensitivity settings map linearly onto these ranges to become the free-look
    /// axis max speeds.
    /// </summary>
    public float maxVerticalSensitivity = 5f;
    public float minVerticalSensitivity = 0.2f;
    public float maxHorizontalSensitivity = 5f;
    public float minHorizontalSensitivity = 0.2f;

    public Vector2 mouseSensitivity;
    public Vector2 controllerSensitivity;
    public bool mouseInvertY;
    public bool mouseInvertX;

    [HideInInspector]
    public float x, y;
    private bool mouse1;

    public CinemachineCollider myCameraCollider;
    private Camera mainCamera;

    private float distanceToLookTarget;
    /// <summary>
    /// Sampled with how far the camera sits between the collider's minimum distance (0) and the
    /// full orbit radius (1); the default flat curves at 1 leave input unchanged.
    /// </summary>
    public AnimationCurve horizontalDistanceSensitivityCurve = AnimationCurve.Linear(0, 1, 1, 1);
    public AnimationCurve verticalDistanceSensitivityCurve = AnimationCurve.Linear(0, 1, 1, 1);
    private float distanceMultiplier;

    private float topRange;
    private float bottomRange;

    private bool cursorHidden;

    /// <summary>
    /// On Enable we need to listen for setting changes for our control offsets
    /// </summary>
    private void OnEnable()
    {
        // Falls back to a free-look on the same object; without one the component turns itself
        // off.
        if (myCameraController == null)
        {
            myCameraController = GetComponent<CinemachineFreeLook>();
            if (myCameraController == null)
            {
                enabled = false;
            }
        }
        if (debug)
        {
            Debug.Log("Subscribing to settings events");
        }
        SettingsManager.settingChanged += SettingsManager_SettingChanged;
        SettingsManager.settingsLoaded += SettingsManager_SettingsLoaded;
        CursorManager.cursorEvent += CursorManager_cursorEvent;
        // If the cursor manager is not ready yet, the cursor is assumed hidden so mouse look is
        // not blocked.
        if (CursorManager.instance_Initialised)
            cursorHidden = !CursorManager.IsCursorVisible();
        else
            cursorHidden = true;
        // Settings may have finished loading before this subscribed, so they are applied now
        // instead of waiting for an event that already fired.
        if (SettingsManager.instance_Initialised && SettingsManager.instance.initialized)
        {
            if (debug)
            {
                Debug.Log("Settings are initialized loading settings");
            }
            SettingsManager_SettingsLoaded(true);
        }
    }

    private void OnDisable()
    {
        SettingsManager.settingChanged -= SettingsManager_SettingChanged;
        SettingsManager.settingsLoaded -= SettingsManager_SettingsLoaded;
        CursorManager.cursorEvent -= CursorManager_cursorEvent;
    }

    private void Start()
    {
        if (mainCamera == null)
        {
            mainCamera = Camera.main;
        }
    }

    /// <summary>
    /// Called when the settings are done loading
    /// </summary>
    void SettingsManager_SettingsLoaded(bool success)
    {
        if (debug)
        {
            Debug.Log("CInputToCMachineInput.SettingsManager_SettingsLoaded()");
        }
        // Replays each stored setting through the change handler so loading and live changes share
        // one code path.
        SettingsManager_SettingChanged(SettingsManager.SettingType.InvertMouseY, SettingsManager.instance.GetSetting(SettingsManager.SettingType.InvertMouseY));
        SettingsManager_SettingChanged(SettingsManager.SettingType.InvertMouseX, SettingsManager.instance.GetSetting(SettingsManager.SettingType.InvertMouseX));
        SettingsManager_SettingChanged(SettingsManager.SettingType.MouseXSensitivity, SettingsManager.instance.GetSetting(SettingsManager.SettingType.MouseXSensitivity));
        SettingsManager_SettingChanged(SettingsManager.SettingType.MouseYSensitivity, SettingsManager.instance.GetSetting(SettingsManager.SettingType.MouseYSensitivity));
    }

    /// <summary>
    /// callback for a setting changing
    /// </summary>
    void SettingsManager_SettingChanged(SettingsManager.SettingType type, int value)
    {
        if (debug)
        {
            Debug.Log("CInputToCMachineInput.SettingsManager_SettingChanged(" + type.ToString() + ", " + value + ")");
        }
        if (type == SettingsManager.SettingType.InvertMouseY)//set our invert Y
        {
            mouseInvertY = SettingsManager.instance.GetSettingAsBool(SettingsManager.SettingType.InvertMouseY);
            // Controller inversion always follows the mouse inversion setting.
            controllerInvertY = mouseInvertY;
        }
        else if (type == SettingsManager.SettingType.InvertMouseX)//set our invert X
        {
            mouseInvertX = SettingsManager.instance.GetSettingAsBool(SettingsManager.SettingType.InvertMouseX);
            controllerInvertX = mouseInvertX;
        }
        else if (type == SettingsManager.SettingType.MouseXSensitivity)//set our horizontal sensitivity
        {
            // Example: value 50 with the defaults gives 0.2 + 4.8 * 0.5 = 2.6. The value is not
            // clamped, so settings outside 0 to 100 go past the range.
            myCameraController.m_XAxis.m_MaxSpeed = minHorizontalSensitivity + (maxHorizontalSensitivity - minHorizontalSensitivity) * (value / 100f);
        }
        else if (type == SettingsManager.SettingType.MouseYSensitivity)//set our vertical sensitivity
        {
            myCameraController.m_YAxis.m_MaxSpeed = minVerticalSensitivity + (maxVerticalSensitivity - minVerticalSensitivity) * (value / 100f);
        }
    }

    void CursorManager_cursorEvent(bool cursorVisible)
    {
        cursorHidden = !cursorVisible;
    }

    /// <summary>
    /// Reads the look input and feeds it to the camera axes, scaled by the distance to the look target
    /// </summary>
    private void Update()
    {
        // Distance scaling needs the collider's minimum distance and a look target, and mainCamera
        // is only set in Start.
        if (myCameraCollider != null && myCameraController.LookAt != null)
        {
            distanceToLookTarget = Vector3.Distance(mainCamera.transform.position, myCameraController.LookAt.position + (Vector3.up * 0.7f));

            // Axis values above 0.5 blend the middle and top orbit radii, and values below blend
            // the bottom and middle ones. Example: at 0.75 the radius is halfway between orbits 1
            // and 0. With a minimum distance of 1, a radius of 5 and a distance of 3, the
            // multiplier is 0.5, clamped to 0 to 1.
            if (myCameraController.m_YAxis.Value > 0.5f)
            {
                topRange = myCameraController.m_Orbits[0].m_Radius;
                bottomRange = myCameraController.m_Orbits[1].m_Radius;
                distanceMultiplier = Mathf.InverseLerp(myCameraCollider.m_MinimumDistanceFromTarget, Mathf.Lerp(bottomRange, topRange, (myCameraController.m_YAxis.Value - 0.5f) * 2), distanceToLookTarget);
            }
            else
            {
                topRange = myCameraController.m_Orbits[1].m_Radius;
                bottomRange = myCameraController.m_Orbits[2].m_Radius;
                distanceMultiplier = Mathf.InverseLerp(myCameraCollider.m_MinimumDistanceFromTarget, Mathf.Lerp(bottomRange, topRange, myCameraController.m_YAxis.Value * 2), distanceToLookTarget);
            }
        }
        else
        {
            // Without a collider or look target, input is never scaled.
            distanceMultiplier = 1;
        }

        x = 0;
        y = 0;

        if (debug)
        {
            Debug.Log("New Frame: Input - X: " + x + "Y: " + y + "\nInverted: " + -Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal"));
        }

        // When camera control is disabled, x and y stay zero, so the camera receives no look
        // input.
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Camera))
        {
            //handle mouse / keyboard input
            if (!Singleton<KeybindsManager>.instance.isController)
            {
                //stops camera from friking out when opening control menu
                if (cursorHidden)
                {
                    if (debug)
                    {
                        Debug.Log("Cursor is hidden, get mouse input");
                    }
                    mouse1 = Input.GetMouseButton(1);

                    //as soon as we start pressing the mouse button, disable recenter
                    if (myCameraMode == ThirdPersonCamera.CameraMode.Hold)
                    {
                        myCameraController.m_RecenterToTargetHeading.m_enabled = !mouse1;
                    }

                    // Hold mode reads the mouse only while the right button is down, and Toggle
                    // mode reads it always; any other mode gives zero.
                    if ((myCameraMode == ThirdPersonCamera.CameraMode.Hold && mouse1) || myCameraMode == ThirdPersonCamera.CameraMode.Toggle)
                    {
                        x = Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal") * mouseSensitivity.x;
                        y = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical") * mouseSensitivity.y;
                        // Y is flipped here and again when written to the axis. Example: raw 1
                        // with sensitivity 2 and no inversion gives y = -2 and axis input 2, and
                        // inverted gives -2.
                        if (!mouseInvertY)
                        {
                            y *= -1;
                        }
                        if (mouseInvertX)
                        {
                            x *= -1;
                        }
                        if (debug)
                        {
                            Debug.Log("Mouse Input - X: " + x + "Y: " + y + "\nInverted: " + -Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal"));
                        }
                    }
                    else
                    {
                        x = 0;
                        y = 0;
                    }
                }
            }
            else if (System.Math.Abs(x) < float.Epsilon && System.Math.Abs(y) < float.Epsilon)//handle controller input
            {
                if (debug)
                {
                    Debug.Log("give controller input");
                }
                // Controller look uses its own sensitivity, and its inversion flags are applied
                // with the same signs as the mouse ones.
                x = Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal") * controllerSensitivity.x;
                y = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical") * controllerSensitivity.y;
                if (debug)
                {
                    Debug.Log("Controller Input - X: " + x + " Y: " + y + "\nInverted: " + -Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal"));
                }

                if (controllerInvertX)
                {
                    x *= -1;
                }
                if (!controllerInvertY)
                {
                    y *= -1;
                }
            }
        }

        if (debug)
        {
            Debug.Log("Input - X: " + x + "Y: " + y + "\nInverted: " + -Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal"));
        }

        // Scaling applies only while the camera is closer than its orbit; at 1 or more the input
        // passes unchanged.
        if (distanceMultiplier < 1)
        {
            x *= horizontalDistanceSensitivityCurve.Evaluate(distanceMultiplier);
            y *= verticalDistanceSensitivityCurve.Evaluate(distanceMultiplier);
        }

        // Both values are negated on the way in, so the invert checks above are written against
        // this final flip.
        myCameraController.m_XAxis.m_InputAxisValue = -x;
        myCameraController.m_YAxis.m_InputAxisValue = -y;
    }
}
