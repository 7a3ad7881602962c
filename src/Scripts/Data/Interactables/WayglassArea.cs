/*
 * A zone that, when used, switches to a Cinemachine POV virtual camera, locks most player controls
 * and hides the player. The mode ends through interaction, the ExitWayglass button, leaving the
 * trigger, a checkpoint reset or ExitWayglassArea. Whether the virtual camera is active serves as
 * the mode flag checked by Update, the trigger and the dialog handlers. Each active frame, Update
 * picks the WayglassTarget closest to the view direction, pulls the POV axes toward it and blends
 * the lens FOV to that target's value. Interacting while a target is picked forwards to that
 * target instead of toggling the mode.
 */
using System;
using UnityEngine;
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Playables;

public class WayglassArea : Interactable
{
	#region Variables
	[Header("Wayglass Area Info")]
	public CinemachineVirtualCamera wayglassVirtualCamera = null;
	[SerializeField]
	[ShowOnly]
	private CinemachinePOV wayglassVirtualCameraPOV = null;
	[SerializeField]
	protected float wayglassTargetMagnetismStrength = 5f;
	[SerializeField]
	[ShowOnly]
	protected float wayglassNoTargetFOV = 0f;
	[SerializeField]
	protected float wayglassFOVLerpSpeed = 5f;
	[ArrayElementTitle("myTarget")]
	public List<WayglassTargetInfo> myWayglassTargetInfo = null;
	[SerializeField]
	[ShowOnly]
	protected int currentWayglassTargetIDX = -1;
	private WaitForSeconds waitDelay = new WaitForSeconds(0.1f);
	private ControlManager.ControlType[] controlTypesToDisable = { ControlManager.ControlType.Movement, ControlManager.ControlType.Mobility, ControlManager.ControlType.ActiveSense, ControlManager.ControlType.Grouping, ControlManager.ControlType.Lantern, ControlManager.ControlType.Tools };
	private ToggleRendererByDistance playerRendererToggle = null;
	private Camera mainCamera = null;
	private float smallestAngle = 0f;
	private float testAngle = 0f;
	private int closestWayglassTargetIDX = -1;
	private float targetFOV = 0f;
	/// <summary>
	/// Holds whichever of the on or off coroutine is running, so starting one stops the other and a
	/// delayed step of the old one never runs after the switch.
	/// </summary>
	private Coroutine turnOnOffCoroutine = null;
	/// <summary>
	/// Name of the persistent flag that gates the targets' particle effects.
	/// </summary>
	private const string act3TalismanKey = "Have_Act3_Talisman";
	#endregion
	protected override void OnEnable()
	{
		base.OnEnable();

		SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
		DialogManager.dialogStarted += DialogManager_dialogStarted;
		DialogManager.dialogStopped += DialogManager_dialogStopped;
	}
	protected override void OnDisable()
	{
		base.OnDisable();

		SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
		DialogManager.dialogStarted -= DialogManager_dialogStarted;
		DialogManager.dialogStopped -= DialogManager_dialogStopped;
	}
	private void SaveManager_checkPointResetStarted()
    {
		TurnOff();

		SpyglassManager.instance.UpdateSpyglassActiveState();
	}
	/// <summary>
	/// While dialog runs, target particles stop emitting but existing ones are not cleared; they
	/// restart afterwards only if the wayglass view is still on.
	/// </summary>
	private void DialogManager_dialogStarted()
    {
		if (LevelManager.instance.GetPersistentFlagAsBool(act3TalismanKey))
		{
			foreach (WayglassTargetInfo tempInfo in myWayglassTargetInfo)
			{
				tempInfo?.myTarget?.StopPS(false);
			}
		}
	}
	private void DialogManager_dialogStopped()
	{
		if (wayglassVirtualCamera.gameObject.activeSelf && LevelManager.instance.GetPersistentFlagAsBool(act3TalismanKey))
		{
			foreach (WayglassTargetInfo tempInfo in myWayglassTargetInfo)
			{
				tempInfo?.myTarget?.StartPS();
			}
		}
	}
	protected override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);

		if(other.CompareTag("Player") && wayglassVirtualCamera.gameObject.activeSelf)
        {
			TurnOff();
        }
	}
	protected override void Start()
	{
		base.Start();
      
		wayglassVirtualCamera.gameObject.SetActive(false);
		// The lens FOV set in the scene becomes the FOV used when no target is picked.
		wayglassNoTargetFOV = wayglassVirtualCamera.m_Lens.FieldOfView;
		wayglassVirtualCameraPOV = wayglassVirtualCamera.GetCinemachineComponent<CinemachinePOV>();
		mainCamera = Camera.main;
		SpyglassManager.instance.ChangeState(false, false);
		currentWayglassTargetIDX = -1;
	}
    void Update()
    {
        if (wayglassVirtualCamera.gameObject.activeSelf)
        {
			UpdateCurrentWayglassTargetIDX();
			LookTowardsCurrentWayglassTarget();
			UpdateWayglassFOV();
            if (KeybindsManager.instance.GetButtonDown("ExitWayglass"))
            {
                TurnOff();
            }
        }
    }
    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
		if (debug) Debug.Log("WayglassArea.Interacted_Generic()", this);

		// A target can only be picked while the camera is on, so with none picked the interaction
		// toggles the mode.
		if(currentWayglassTargetIDX >= 0)
        {
			myWayglassTargetInfo[currentWayglassTargetIDX].myTarget.WayglassInteract();

			if(myWayglassTargetInfo[currentWayglassTargetIDX].myTarget.exitWayglassOnInteract)
            {
				TurnOff();
            }
        }
		else
        {
			if (wayglassVirtualCamera.gameObject.activeSelf)
			{
				TurnOff();
			}
			else
			{
				TurnOn();
			}
		}
	}
	private void TurnOn()
	{
		if (turnOnOffCoroutine != null)
		{
			StopCoroutine(turnOnOffCoroutine);
		}
		turnOnOffCoroutine = StartCoroutine(TurnOnCoroutine());
	}
	private void TurnOff()
    {
		if (turnOnOffCoroutine != null)
		{
			StopCoroutine(turnOnOffCoroutine);
		}
		turnOnOffCoroutine = StartCoroutine(TurnOffCoroutine());
	}
	private IEnumerator TurnOnCoroutine()
    {
		// POV axes are zeroed before the camera goes live, so each session starts from the
		// camera's base orientation.
		wayglassVirtualCameraPOV.m_HorizontalAxis.Value = 0;
		wayglassVirtualCameraPOV.m_VerticalAxis.Value = 0;
		wayglassVirtualCamera.gameObject.SetActive(true);
		SpyglassManager.instance.targetTransform = wayglassVirtualCamera.transform;
		SpyglassManager.instance.ChangeState(true, true);
		ControlManager.instance.DisablePlayerControls(this, controlTypesToDisable);
		currentWayglassTargetIDX = -1;
		KeybindsManager.instance.playerInput.actions.FindActionMap("ToggleActions").Disable();
		WorldspaceIconManager.instance.LeaveInteractRange(this);

		// Hiding the player and stopping its rigidbody wait 0.1 seconds; this step dereferences
		// playerInteract, which must be set by then.
		yield return waitDelay;

		playerRendererToggle = playerInteract.GetComponent<ToggleRendererByDistance>();
		if (playerRendererToggle != null)
		{
			playerRendererToggle.ForceHideRenderers(this);
		}
        playerInteract.myPlayerMovement.myRB.velocity = Vector3.zero;

		if(LevelManager.instance.GetPersistentFlagAsBool(act3TalismanKey))
        {
			foreach (WayglassTargetInfo tempInfo in myWayglassTargetInfo)
			{
				tempInfo?.myTarget?.StartPS();
			}
		}
	}
	private IEnumerator TurnOffCoroutine()
    {
		// Undoes what TurnOnCoroutine changed; the renderer unhide waits the same delay and uses
		// the toggle found by the latest turn on, skipping it if none was found.
		wayglassVirtualCamera.gameObject.SetActive(false);
		SpyglassManager.instance.targetTransform = null;
		SpyglassManager.instance.ChangeState(false, true);
		ControlManager.instance.EnablePlayerControls(this, controlTypesToDisable);
		currentWayglassTargetIDX = -1;
        WorldspaceIconManager.instance.LeaveInteractRange(this, false);
        KeybindsManager.instance.playerInput.actions.FindActionMap("ToggleActions").Enable();
        WorldspaceIconManager.instance.EnterInteractRange(this);
        WorldspaceIconManager.instance.SwitchFocusedInteractable(this, null);

        yield return waitDelay;

		if (playerRendererToggle != null)
		{
			playerRendererToggle.UnforceHideRenderers(this);
		}

		if (LevelManager.instance.GetPersistentFlagAsBool(act3TalismanKey))
		{
			foreach (WayglassTargetInfo tempInfo in myWayglassTargetInfo)
			{
				// Here the particles are stopped and cleared, unlike the pause during dialog.
				tempInfo?.myTarget?.StopPS(true);
			}
		}
	}
    public void ExitWayglassArea()
    {
		TurnOff();
    }
	/// <summary>
	/// Picks the active target whose direction from the main camera makes the smallest angle with
	/// the camera's forward, counting only targets within their own maxMagnetizeAngle. Strict
	/// less-than keeps the earlier index on ties. Example: targets at 3° and 4°, both with max 5°,
	/// pick the 3° one, while a 6° target with max 5° is never picked.
	/// </summary>
	private void UpdateCurrentWayglassTargetIDX()
    {
		if(myWayglassTargetInfo != null && myWayglassTargetInfo.Count > 0 && mainCamera != null)
        {
			closestWayglassTargetIDX = -1;
			smallestAngle = Mathf.Infinity;
			for (int i = 0; i < myWayglassTargetInfo.Count; i++)
			{
				if (myWayglassTargetInfo[i] != null && myWayglassTargetInfo[i].myTarget != null && myWayglassTargetInfo[i].myTarget.gameObject.activeInHierarchy)
				{
					testAngle = Vector3.Angle(myWayglassTargetInfo[i].myTarget.transform.position - mainCamera.transform.position, mainCamera.transform.forward);
					if (testAngle <= myWayglassTargetInfo[i].maxMagnetizeAngle && testAngle < smallestAngle)
					{
						closestWayglassTargetIDX = i;
						smallestAngle = testAngle;
					}
				}
			}
		}
		else
        {
			closestWayglassTargetIDX = -1;
        }

		// The interact icon appears only when going from no target to one with an interact action,
		// and is removed when going to none; moving directly between two targets leaves it as it
		// was.
		if(closestWayglassTargetIDX != currentWayglassTargetIDX)
        {
			if(currentWayglassTargetIDX < 0 && closestWayglassTargetIDX >= 0 && myWayglassTargetInfo[closestWayglassTargetIDX].myTarget.HasInteractAction())
            {
				WorldspaceIconManager.instance.EnterInteractRange(this, false);
			}
			currentWayglassTargetIDX = closestWayglassTargetIDX;
			if(currentWayglassTargetIDX < 0)
            {
				WorldspaceIconManager.instance.LeaveInteractRange(this, false);
			}
		}
	}
	/// <summary>
	/// Turns the world look rotation toward the target into POV axis values. It subtracts the part
	/// of the camera's rotation that comes from its parent (world minus local Euler angle), wraps
	/// the result into -180..180, and lerps each axis toward it. Example: target yaw 350° with
	/// parent yaw 0° gives -10°; with magnetism 5 at 0.02 s per frame, each step covers 10% of the
	/// gap.
	/// </summary>
	private void LookTowardsCurrentWayglassTarget()
    {
		if(currentWayglassTargetIDX >= 0 && myWayglassTargetInfo[currentWayglassTargetIDX].myTarget != null && mainCamera != null)
        {
			Quaternion lookAtRotation = Quaternion.LookRotation(myWayglassTargetInfo[currentWayglassTargetIDX].myTarget.transform.position - mainCamera.transform.position, Vector3.up);
			float actualYRotationTarget = lookAtRotation.eulerAngles.y;

			float camRotationY = wayglassVirtualCamera.transform.rotation.eulerAngles.y - wayglassVirtualCamera.transform.localRotation.eulerAngles.y;

			actualYRotationTarget -= camRotationY;

			while (actualYRotationTarget > 180)
			{
				actualYRotationTarget -= 360;
			}
			while (actualYRotationTarget < -180)
			{
				actualYRotationTarget += 360;
			}

			wayglassVirtualCameraPOV.m_HorizontalAxis.Value = Mathf.Lerp(wayglassVirtualCameraPOV.m_HorizontalAxis.Value, actualYRotationTarget, Time.deltaTime * wayglassTargetMagnetismStrength);

			// Pitch uses the same conversion; looking upward gives an Euler x near 360, which the
			// wrap turns negative.
			float actualXRotationTarget = lookAtRotation.eulerAngles.x;

			float camRotationX = wayglassVirtualCamera.transform.rotation.eulerAngles.x - wayglassVirtualCamera.transform.localRotation.eulerAngles.x;

			actualXRotationTarget -= camRotationX;

			while (actualXRotationTarget > 180)
			{
				actualXRotationTarget -= 360;
			}
			while (actualXRotationTarget < -180)
			{
				actualXRotationTarget += 360;
			}

			wayglassVirtualCameraPOV.m_VerticalAxis.Value = Mathf.Lerp(wayglassVirtualCameraPOV.m_VerticalAxis.Value, actualXRotationTarget, Time.deltaTime * wayglassTargetMagnetismStrength);
		}
	}
	/// <summary>
	/// Blends the lens FOV toward the picked target's fov, or the default, and snaps to it once
	/// within 0.1 degrees so the lerp does not keep creeping. Example: from 60 toward 50 with speed
	/// 5 at 0.02 s per frame, the first step gives 59.
	/// </summary>
	private void UpdateWayglassFOV()
    {
		if(currentWayglassTargetIDX >= 0 && wayglassVirtualCamera != null)
        {
			targetFOV = myWayglassTargetInfo[currentWayglassTargetIDX].fov;
		}
		else
        {
			targetFOV = wayglassNoTargetFOV;
		}

		if(Mathf.Abs(wayglassVirtualCamera.m_Lens.FieldOfView - targetFOV) > 0.1f)
        {
			wayglassVirtualCamera.m_Lens.FieldOfView = Mathf.Lerp(wayglassVirtualCamera.m_Lens.FieldOfView, targetFOV, Time.deltaTime * wayglassFOVLerpSpeed);
			if (Mathf.Abs(wayglassVirtualCamera.m_Lens.FieldOfView - targetFOV) <= 0.1f)
            {
				wayglassVirtualCamera.m_Lens.FieldOfView = targetFOV;
			}
		}
	}
	/// <summary>
	/// Per-target inspector settings: the FOV while this target is picked, and the angle from the
	/// view center within which it can be picked; new entries default to 50 and 5.
	/// </summary>
	[Serializable]
	public class WayglassTargetInfo
    {
		public WayglassTarget myTarget;
		[Range(1, 179)] public int fov;
		[Range(0, 180)] public float maxMagnetizeAngle;
		public WayglassTargetInfo()
        {
			fov = 50;
			maxMagnetizeAngle = 5;
        }
    }
}
