using UnityEngine;
using Cinemachine;
#pragma warning disable 618

/// <summary>
/// Free-flying debug camera. Player controls are off while it is enabled, and movement freezes
/// while the cursor is visible.
/// </summary>
public class DebugFlyCamBody : MonoBehaviour
{
    public float climbSpeed = 4;
    public float normalMoveSpeed = 10;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3;

    Camera myMainCamera;

    bool freeze;

    public CinemachineVirtualCamera myCamera;
    public CinemachinePOV myPOV;

    private void OnEnable()
    {
        if(myMainCamera == null)
        {
            myMainCamera = Camera.main;
        }

        CursorManager.cursorEvent += CursorManager_cursorEvent;
        // Disabled with this as the owner, and OnDisable re-enables with the same owner, so the
        // two must stay paired.
        Singleton<ControlManager>.instance.DisableAllPlayerControls(this);
    }
    private void OnDisable()
    {
        CursorManager.cursorEvent -= CursorManager_cursorEvent;
        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);
    }

    void CursorManager_cursorEvent(bool cursorVisible)
    {
        freeze = cursorVisible;
    }

    public void ReOrient()
    {
        if (myMainCamera != null)
        {
            //Set this objects rotation to the main camera's
            transform.rotation = myMainCamera.transform.rotation;//the rest of the work happens in Update

            if(myCamera != null && myPOV == null)
            {
                myPOV = myCamera.GetCinemachineComponent<CinemachinePOV>();
            }
            // Copies the main camera's angles into the POV axes, so the fly camera starts from the
            // current view.
            if(myPOV != null)
            {
                Vector3 targetRot = myMainCamera.transform.rotation.eulerAngles;
                //this function neuters the rotation angles to get the right values
                targetRot = fixVector(targetRot);
                //get the target rotation's Y axis value and set the horizontal axis to that
                myPOV.m_HorizontalAxis.Value = targetRot.y;
                //get the target rotation's X axis value and set the vertical axis to that
                myPOV.m_VerticalAxis.Value = targetRot.x;
                Debug.Log("targetRot: "+myMainCamera.transform.rotation.eulerAngles + 
                    ", result: horizontal: " + myPOV.m_HorizontalAxis.Value + 
                    ", vertical: " + myPOV.m_VerticalAxis.Value);
            }
        }
    }

    /// <summary>
    /// Folds pitch (x) into [-90, 90] in steps of 180 and yaw (y) into [-180, 180] in steps of 360.
    /// Example: (300, 350, 0) becomes (-60, -10, 0), with x going 300 → 120 → -60.
    /// </summary>
    public Vector3 fixVector(Vector3 inputVector)
    {
        //90 is up, rotating past that level continues around the sphere, eg: 120 is the same as -60 in terms of location but has a 90-angle 'overshot' still
        while(inputVector.x > 90)
        {
            inputVector.x -= 180;
        }
        //and vice versa
        while(inputVector.x < -90)
        {
            inputVector.x += 180;
        }

        //360 is a full circle
        while(inputVector.y > 180)
        {
            inputVector.y -= 360;
        }
        //and again, vice versa
        while(inputVector.y < -180)
        {
            inputVector.y += 360;
        }
        return inputVector;
    }

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        freeze = false;
    }

    void Update()
    {
        if (!freeze)
        {
            // Shift is checked first, so Shift+Ctrl moves fast. With the defaults the speeds are
            // 30 (fast), 2.5 (slow) and 10 units per second.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
            }
            else
            {
                transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
                transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
            }

            // Climbing ignores the speed modifiers and always uses climbSpeed.
            if (Input.GetKey(KeyCode.E)) { transform.position += transform.up * climbSpeed * Time.deltaTime; }
            if (Input.GetKey(KeyCode.Q)) { transform.position -= transform.up * climbSpeed * Time.deltaTime; }
        }
    }
}
