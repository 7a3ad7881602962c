/*
 * Turns look input into the pan and tilt axes of a Cinemachine POV virtual camera. Verify finds
 * and caches the virtual camera and its POV stage and disables the component if either is missing.
 * Settings events set inversion and the mouse and controller sensitivities. The enable behaviour
 * decides whether the axes reset to starting values on the first Update, keep their values, or
 * take this transform's rotation. Each Update feeds scaled input only while the cursor is hidden,
 * then copies the resulting axis angles back onto this transform.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Converts the Unity Input under a classic keyboard & mouse scheme to a Cinemachine POV virtual camera
/// </summary>
public class CInputToCMachinePOVInput : MonoBehaviour
{
    /// <summary>
    /// ResetToStartValues reapplies startingAxisValues on every enable. KeepAxisValues applies them
    /// only on the first frame after Start. KeepTransformValues loads the POV axes from this
    /// object's current rotation.
    /// </summary>
    public enum EnableBehaviour { ResetToStartValues, KeepAxisValues, KeepTransformValues };

    public bool debug;
    public CinemachineVirtualCamera myCameraController = default;
    private CinemachinePOV myCinemachinePOV;
    public bool controllerInvertY = true;
    public bool controllerInvertX = true;
    public bool lockMouseCursor = true;

    /// <summary>
    /// Horizontal (x) and vertical (y) POV axis values applied by the first-frame setup.
    /// </summary>
    public Vector2 startingAxisValues;
    public Vector2 mouseSensitivity;
    public Vector2 controllerSensitivity;
    /// <summary>
    /// Bounds for sensitivity: settings lerp between them, and Start clamps the controller
    /// sensitivity to them by vector length.
    /// </summary>
    public Vector2 minSensitivity = new Vector2(0.2f, 0.2f);
    public Vector2 maxSensitivity = new Vector2(5, 5);
    public bool mouseInvertY;
    public bool mouseInvertX;

    public bool resetHorizontalLimitsOnSetup = true;
    public EnableBehaviour onEnableBehaviour = EnableBehaviour.ResetToStartValues;

    [HideInInspector]
    public float x, y;
    private bool mouse1;

    private bool cursorHidden;

    /// <summary>
    /// When set, the next Update applies limits and starting values once, then clears it.
    /// </summary>
    private bool firstFrameSetup;

    /// <summary>
    /// Returns true only when both the virtual camera and its POV stage are found; each is looked
    /// up once and then cached.
    /// </summary>
    private bool Verify()
    {
        if (myCameraController == null)
        {
            myCameraController = GetComponent<CinemachineVirtualCamera>();
        }
        if (myCameraController != null)
        {
            if (myCinemachinePOV == null)
            {
                myCinemachinePOV = myCameraController.GetCinemachineComponent<CinemachinePOV>();
            }
            if (myCinemachinePOV != null)
            {
                return(true);
            }
            return (false);
        }
        return (false);
    }

    /// <summary>
    /// On Enable we need to listen for setting changes for our control offsets
    /// </summary>
    private void OnEnable()
    {
        //enable switching
        enabled = Verify();

        // KeepTransformValues takes effect immediately, while ResetToStartValues defers to Update
        // and only arms the setup when verification passed.
        if (onEnableBehaviour == EnableBehaviour.KeepTransformValues)
        {
            UpdateCameraToRotation(transform.eulerAngles);
        }
        else if (onEnableBehaviour == EnableBehaviour.ResetToStartValues)
        {
            firstFrameSetup = enabled;
        }
        if (debug)
        {
            Debug.Log("Subscribing to settings events");
        }
        SettingsManager.settingChanged += SettingsManager_SettingChanged;
        SettingsManager.settingsLoaded += SettingsManager_SettingsLoaded;
        CursorManager.cursorEvent += CursorManager_cursorEvent;
        // Unlike the free-look variant, this reads CursorManager and SettingsManager directly, so
        // both must exist before this is enabled.
        cursorHidden = !CursorManager.IsCursorVisible();
        if(SettingsManager.instance.initialized)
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
        // Start always arms the first-frame setup, so even KeepAxisValues gets the starting values
        // once.
        firstFrameSetup = Verify();
        enabled = firstFrameSetup;
        // The comparison uses the whole vector's length. Example: (0.1, 0.1) has a squared length
        // of 0.02, below the minimum's 0.08, so it becomes (0.2, 0.2), while (0.1, 3) passes
        // unchanged.
        if (controllerSensitivity.sqrMagnitude < minSensitivity.sqrMagnitude)
        {
            controllerSensitivity = minSensitivity;
        }
        if (controllerSensitivity.sqrMagnitude > maxSensitivity.sqrMagnitude)
        {
            controllerSensitivity = maxSensitivity;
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
            controllerInvertY = mouseInvertY;
        }
        else if (type == SettingsManager.SettingType.InvertMouseX)//set our invert X
        {
            mouseInvertX = SettingsManager.instance.GetSettingAsBool(SettingsManager.SettingType.InvertMouseX);
            controllerInvertX = mouseInvertX;
        }
        else if (type == SettingsManager.SettingType.MouseXSensitivity)//set our horizontal sensitivity
        {
            // Mathf.Lerp clamps the fraction, so the settings value is held to 0 to 100. Example:
            // 50 gives 2.6 with the defaults. The controller sensitivity copies the mouse
            // sensitivity, which replaces the value clamped in Start.
            mouseSensitivity.x = Mathf.Lerp(minSensitivity.x, maxSensitivity.x, value / 100f);
            controllerSensitivity.x = mouseSensitivity.x;
        }
        else if (type == SettingsManager.SettingType.MouseYSensitivity)//set our vertical sensitivity
        {
            mouseSensitivity.y = Mathf.Lerp(minSensitivity.y, maxSensitivity.y, value / 100f);
            controllerSensitivity.y = mouseSensitivity.y;
        }
    }

    void CursorManager_cursorEvent(bool cursorVisible)
    {
        cursorHidden = !cursorVisible;
    }

    /// <summary>
    /// Reads the look input and feeds it to the POV axes
    /// </summary>
    private void Update()
    {
        if (firstFrameSetup)
        {
            if (myCinemachinePOV != null)
            {
                // Sets the pan to a wrapping full circle so turning continues past ±180.
                if (resetHorizontalLimitsOnSetup)
                {
                    myCinemachinePOV.m_HorizontalAxis.m_MinValue = -180f;
                    myCinemachinePOV.m_HorizontalAxis.m_MaxValue = 180f;
                    myCinemachinePOV.m_HorizontalAxis.m_Wrap = true;
                }

                if (onEnableBehaviour == EnableBehaviour.ResetToStartValues || onEnableBehaviour == EnableBehaviour.KeepAxisValues)
                {
                    myCinemachinePOV.m_HorizontalAxis.Value = startingAxisValues.x;
                    myCinemachinePOV.m_VerticalAxis.Value = startingAxisValues.y;
                }
            }

            firstFrameSetup = false;
        }

        // Look input is read only while the cursor is hidden, so camera turning stops while menus
        // show the cursor.
        if (CursorManager.IsCursorVisible() == false)
        {
            //handle mouse / keyboard input
            if (!Singleton<KeybindsManager>.instance.isController)
            {
                x = Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal") * mouseSensitivity.x;
                y = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical") * mouseSensitivity.y;
                // Unlike the free-look variant, here the values are flipped only when the invert
                // flag is set and are written without a later negation.
                if (mouseInvertY)
                {
                    y *= -1;
                }
                if (mouseInvertX)
                {
                    x *= -1;
                }
            }
            else//handle controller input
            {
                x = Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal") * controllerSensitivity.x;
                y = Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical") * controllerSensitivity.y;

                if (controllerInvertX)
                {
                    x *= -1;
                }
                if (controllerInvertY)
                {
                    y *= -1;
                }
            }
        }
        else
        {
            x = 0;
            y = 0;
        }

        if (debug)
        {
            Debug.Log("Input:\nX Raw: " + Singleton<KeybindsManager>.instance.GetAxisValue("LookHorizontal") +
                "\nY Raw: " + Singleton<KeybindsManager>.instance.GetAxisValue("LookVertical") +
                "\nEnd X input: " + x +
                "\nEnd Y input: " + y);
        }

        // The POV stage turns these input values into axis movement using its own speed settings.
        myCinemachinePOV.m_HorizontalAxis.m_InputAxisValue = x;
        myCinemachinePOV.m_VerticalAxis.m_InputAxisValue = y;

        // Copying the axis angles (pitch, yaw) onto the transform lets KeepTransformValues restore
        // this view on the next enable.
        transform.eulerAngles = new Vector3(myCinemachinePOV.m_VerticalAxis.Value, myCinemachinePOV.m_HorizontalAxis.Value);
    }

    //update the rotation of the camera to a new rotation
    public void UpdateCameraToRotation(Vector3 newRotation)
    {
        if (myCinemachinePOV == null)
        {
            if (myCameraController != null)
            {
                myCinemachinePOV = myCameraController.GetCinemachineComponent<CinemachinePOV>();
            }
        }
        if (myCinemachinePOV != null)
        {
            myCinemachinePOV.m_HorizontalAxis.Value = newRotation.y;
            // Euler angles arrive as 0 to 360, so pitch above 180 is mapped to a negative tilt.
            // Example: 350 becomes -10.
            if (newRotation.x > 180f)
            {
                myCinemachinePOV.m_VerticalAxis.Value = -360f + newRotation.x;
            }
            else
            {
                myCinemachinePOV.m_VerticalAxis.Value = newRotation.x;
            }
            // The z rotation becomes the lens roll, since the POV stage has only pan and tilt.
            myCameraController.m_Lens.Dutch = newRotation.z;
        }
    }
}
