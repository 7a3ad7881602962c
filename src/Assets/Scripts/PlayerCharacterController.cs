using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using EasyRoads3Dv3;
using System.Linq;

[RequireComponent(typeof(PlayerCharacter))]
public class PlayerCharacterController : MonoBehaviour
{
    public bool debug = false;
    public PlayerCharacter myPC;
    Transform m_Cam;                  // A reference to the main camera in the scenes transform
    Vector3 m_CamForward;             // The current forward direction of the camera
    Vector3 m_Move;
    public List<bool> preventedMovement;
    public bool sneak;
    public GameObject myForwardTransfom;
    public Slingshot mySlingshot;

    // Use this for initialization
    void Start()
    {
        // get the transform of the main camera
        if (Camera.main != null)
        {
            m_Cam = Camera.main.transform;
        }
        else if (debug)
        {
            Debug.LogWarning(
                "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.");
            // we use world-relative controls in this case, which may not be what the user wants, but hey, we warned them!
        }
        if (myPC == null)
        {
            myPC = GetComponent<PlayerCharacter>();

        }
        preventedMovement = new List<bool>();
        for (int i = 0; i < Enum.GetNames(typeof(PreventMovementTrigger.MovementType)).Length; i++)
        {
            preventedMovement.Add(false);
        }
        sneak = false;
    }


    // Update is called once per frame
    void Update()
    {
        if (mySlingshot == null || !mySlingshot.slingshotActive)
        {
            if (KeybindsManager.instance.GetButtonDown("StealthToggle"))
            {
                sneak = !sneak;
            }
            else if(sneak && KeybindsManager.instance.GetButtonUp("Stealth"))
            {
                sneak = false;
            }
            else if(!sneak && KeybindsManager.instance.GetButtonDown("Stealth"))
            {
                sneak = true;
            }

        }
    }


    // Fixed update is called in sync with physics
    private void FixedUpdate()
    {
        if (ControlManager.instance.IsPlayerControlEnabled(ControlManager.ControlType.Movement))
        {

            // read inputs
            float v = KeybindsManager.instance.GetAxisValue("MoveVertical");
            float h = KeybindsManager.instance.GetAxisValue("MoveHorizontal");

            if (preventedMovement[(int)PreventMovementTrigger.MovementType.Forward])
                v = Mathf.Min(v, 0f);
            if (preventedMovement[(int)PreventMovementTrigger.MovementType.Backward])
                v = Mathf.Max(v, 0f);
            if (preventedMovement[(int)PreventMovementTrigger.MovementType.Left])
                h = Mathf.Max(h, 0f);
            if (preventedMovement[(int)PreventMovementTrigger.MovementType.Right])
                h = Mathf.Min(h, 0f);

            if (debug)
            {
                Debug.Log("Move verticle: " + v + ", Move horizontal: " + h);
            }

            // calculate move direction to pass to character
            if (myForwardTransfom != null)
            {
                m_CamForward = Vector3.Scale(myForwardTransfom.transform.forward, new Vector3(1, 0, 1)).normalized;
                m_Move = v * m_CamForward + h * myForwardTransfom.transform.right;
            }
            else if (m_Cam != null)     // calculate camera relative direction to move
            {
                // calculate camera relative direction to move:
                m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                m_Move = v * m_CamForward + h * m_Cam.right;
            }
            else // we use world-relative directions in the case of no main camera
            {
                m_Move = v*transform.forward;
                myPC.transform.Rotate(Vector3.up, h * 200 * Time.deltaTime);
            }

            // pass all parameters to the character control script
            myPC.Move(m_Move, sneak, new Vector2(v, h));
        }
        else
        {
            myPC.Move(Vector3.zero, sneak, Vector2.zero);
        }
    }
}
