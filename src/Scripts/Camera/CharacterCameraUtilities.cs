/*
 * Keeps the player's third-person camera rig in step with gameplay. On enable it registers every
 * child camera of the state-driven camera with the camera shake manager, and it points that camera
 * at the player's Animator whenever a player character is set. It turns the follow target to match
 * or recenter on the main camera's current angles, and it eases the offsetter's height up or down
 * while hiding. NormalCameraLive decides, from a name whitelist or blacklist, whether a camera
 * change should trigger that reorientation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Serialization;

public class CharacterCameraUtilities : MonoBehaviour
{
    #region Matching Information
    /// <summary>
    /// Chooses which of the two name lists NormalCameraLive checks against the camera that was live
    /// before the change.
    /// </summary>
    public enum CameraTransitionMatchingList
    {
        Whitelist,
        Blacklist
    }
    #endregion

    public CinemachineStateDrivenCamera MyStateDrivenCameraCamera;
    public ThirdPersonFollowCameraController thirdPersonController;
    public Camera myMainCamera;
    /// <summary>
    /// Top of the offsetter's y range while hiding; HideChange replaces zero or negative values
    /// with 0.1 before a coroutine runs.
    /// </summary>
    public float hideHeight; //for raising/lowering the camera for hiding
    public float hideSpeed;
    public CameraOffsetter myOffsetter;
    /// <summary>
    /// Both hiding coroutines re-read this flag every frame, so a raise stops as soon as
    /// HideChange(false) clears it, and a lower stops once it is set again.
    /// </summary>
    bool amIHiding;

    #region Matching Information
    [Header("Transition Matching Info")]
    public CameraTransitionMatchingList cameraTransitionMatchingListToUse;
    [SerializeField, FormerlySerializedAs("_camerasToActivateFrom")] List<string> _cameraTransitionMatchingWhitelist;
    [SerializeField] List<string> _cameraTransitionMatchingBlacklist;
    #endregion

    private void OnEnable()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        // Registration happens only if the shake manager already exists when this component is
        // enabled; nothing in this class retries it later.
        if(Singleton<CameraShakeManager>.instance_Initialised)
        {
            foreach (CinemachineVirtualCameraBase vCamBase in MyStateDrivenCameraCamera.ChildCameras)
                {
                if(vCamBase != null)
                    switch (vCamBase)
                    {
                        // A FreeLook camera is made of three rigs (indices 0 to 2), and each rig
                        // is registered on its own; child types other than FreeLook and plain
                        // virtual cameras are ignored.
                        case CinemachineFreeLook freeLook:
                            Singleton<CameraShakeManager>.instance.RegisterPlayerCamera(freeLook.GetRig(0));
                            Singleton<CameraShakeManager>.instance.RegisterPlayerCamera(freeLook.GetRig(1));
                            Singleton<CameraShakeManager>.instance.RegisterPlayerCamera(freeLook.GetRig(2));
                            break;
                        case CinemachineVirtualCamera virtualCamera:
                            Singleton<CameraShakeManager>.instance.RegisterPlayerCamera(virtualCamera);
                            break;
                    }
                }
        }
    }

    /// <summary>
    /// Mirrors OnEnable, deregistering the same rigs and cameras so the shake manager is left with
    /// no references to them.
    /// </summary>
    private void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
        if (Singleton<CameraShakeManager>.instance_Initialised)
        {
            foreach (CinemachineVirtualCameraBase vCamBase in MyStateDrivenCameraCamera.ChildCameras)
            {
                if (vCamBase != null)
                    switch (vCamBase)
                    {
                        case CinemachineFreeLook freeLook:
                            Singleton<CameraShakeManager>.instance.DeregisterPlayerCamera(freeLook.GetRig(0));
                            Singleton<CameraShakeManager>.instance.DeregisterPlayerCamera(freeLook.GetRig(1));
                            Singleton<CameraShakeManager>.instance.DeregisterPlayerCamera(freeLook.GetRig(2));
                            break;
                        case CinemachineVirtualCamera virtualCamera:
                            Singleton<CameraShakeManager>.instance.DeregisterPlayerCamera(virtualCamera);
                            break;
                    }
            }
        }
    }
    /// <summary>
    /// Gives the state-driven camera the player's Animator, so its child camera follows the new
    /// character's animation states; a null movement leaves the previous target in place.
    /// </summary>
    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (playerMovement != null)MyStateDrivenCameraCamera.m_AnimatedTarget = playerMovement.GetComponent(typeof(Animator)) as Animator;
    }

    /// <summary>
    /// Awake runs before OnEnable, so these fallback lookups fill in the state-driven camera before
    /// OnEnable reads its child cameras.
    /// </summary>
    public void Awake()
    {
        if (MyStateDrivenCameraCamera == null)
        {
            MyStateDrivenCameraCamera = GetComponent<CinemachineStateDrivenCamera>();
        }

        if (myMainCamera == null)
        {
            myMainCamera = Camera.main;
        }
    }

    public void ReorientCamera()
    {
        ReorientCamera(OrientType.MatchCurrent, OrientType.MatchCurrent);
    }

    /// <summary>
    /// xStyle controls yaw (euler y) and yStyle controls pitch (euler x), while roll is copied from
    /// the camera. For example, camera angles (20, 135, 0) with Recenter and MatchCurrent give the
    /// follow target (20, 0, 0).
    /// </summary>
    public void ReorientCamera(OrientType xStyle, OrientType yStyle)
    {
        if (myMainCamera != null)
        {
            Vector3 newRotation = myMainCamera.transform.eulerAngles;
            switch (xStyle)
            {
                case OrientType.MatchCurrent: newRotation.y = myMainCamera.transform.eulerAngles.y; break;
                case OrientType.Recenter: newRotation.y = 0; break;
                case OrientType.Leave_Alone: break;
            }
            switch (yStyle)
            {
                case OrientType.MatchCurrent: newRotation.x = myMainCamera.transform.eulerAngles.x; break;
                case OrientType.Recenter: newRotation.x = 0; break;
                case OrientType.Leave_Alone: break;
            }

            // The rotation is written to the follow target, not the camera, so the rig turns to
            // the new angles through its controller.
            thirdPersonController.followTarget.eulerAngles = newRotation;
        }
    }
    //hard-sets the camera's orientation
    public void SetOrientation(float x, float y)
    {
        if (myMainCamera != null)
        {
            // x is pitch and y is yaw, with roll forced to 0; nothing changes while there is no
            // main camera.
            thirdPersonController.followTarget.eulerAngles = new Vector3(x, y, 0);
        }
    }

    /// <summary>
    /// Fills in default height and speed, records the new state, then starts the coroutine for that
    /// direction.
    /// </summary>
    public void HideChange(bool isHiding)
    {
        if (myOffsetter == null)
        {
            myOffsetter = GetComponent<CameraOffsetter>();
        }
        amIHiding = isHiding;
        if (hideHeight <= 0)
        {
            hideHeight = .1f;//default
        }
        if (hideSpeed <= 0)
        {
            hideSpeed = .5f;//default
        }
        StopCoroutine(RaiseForHiding());
        StopCoroutine(LowerFromHiding());
        if (isHiding)
            StartCoroutine(RaiseForHiding());
        else
            StartCoroutine(LowerFromHiding());
    }

    public IEnumerator RaiseForHiding()
    {
        if(myOffsetter != null)
        {
            Vector3 myVector = myOffsetter.m_Offset;
            while(myVector.y < hideHeight && amIHiding)
            {
                yield return new WaitForEndOfFrame();
                // The offset climbs by 1/hideSpeed units per second and is clamped to [0,
                // hideHeight]. With the defaults 0.1 and 0.5 it rises 2 units per second and
                // reaches the top in about 0.05 s.
                myVector.y = Mathf.Clamp(myVector.y + (Time.deltaTime / hideSpeed), 0f, hideHeight);
                myOffsetter.m_Offset = myVector;
            }
        }
        else
        {
            yield return null;
        }
    }
    public IEnumerator LowerFromHiding()
    {
        if(myOffsetter != null)
        {
            Vector3 myVector = myOffsetter.m_Offset;
            while (myVector.y > 0f && !amIHiding)
            {
                yield return new WaitForEndOfFrame();
                // Descends at the same 1/hideSpeed rate as the raise and stops once y reaches 0.
                myVector.y = Mathf.Clamp(myVector.y - (Time.deltaTime / hideSpeed), 0f, hideHeight);
                myOffsetter.m_Offset = myVector;
            }
        }
        else
        {
            yield return null;
        }
    }
    /// <summary>
    /// Runs after a camera change. It does nothing while a checkpoint is loading, so a restore does
    /// not turn the view.
    /// </summary>
    public void NormalCameraLive(ICinemachineCamera newLiveCamera, ICinemachineCamera oldLiveCamera)
    {
        if (Singleton<SaveManager>.instance_Initialised && Singleton<SaveManager>.instance.loadingCheckpoint) return;//don't do this while loading a save

        //if in whitelist mode, check if the old camera's name is whitelisted
        //if both are true, reorient the camera
        if((cameraTransitionMatchingListToUse == CameraTransitionMatchingList.Whitelist && oldLiveCamera != null && _cameraTransitionMatchingWhitelist.Contains(oldLiveCamera.Name))
            //if in blacklist mode, check if the old camera is null (or destroyed) or if its name is blacklisted
            ||(cameraTransitionMatchingListToUse == CameraTransitionMatchingList.Blacklist && (oldLiveCamera == null || !_cameraTransitionMatchingBlacklist.Contains(oldLiveCamera.Name))))
        {
            // In whitelist mode a missing old camera never reorients. In blacklist mode a missing
            // old camera always does.
            ReorientCamera();
        }
    }

    //pretty self-explanatory
    public enum OrientType
    {
        /// <summary>
        /// Leave_Alone keeps whatever angle is already on the follow target's new rotation, which
        /// starts as the main camera's angles.
        /// </summary>
        Leave_Alone,
        MatchCurrent,
        Recenter
    }
}
