/*
 * Callers set or clear the control path, which GetControlPathManagerIndex turns into an index
 * through the PlayerMovementControlPathManager singleton. Subclasses report movement noise through
 * MakePlayerSound, which passes it to the NoiseManager and then to the static playerMadeSound
 * event unless makeHidden is set. The scout properties cast this object to PlayerMovement_Scout
 * and forward to it, so on any other controller they read as zero, false or null and ignore
 * writes.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

// Root of the player's movement controllers: the state, tuning values, control path and player sounds that every controller shares (PlayerMovement_Base builds the movement on it).
public class PlayerMovement : MonoBehaviour
{
    public enum MovementMode
    {
        Normal,
        Sneak,
        Scurry,
        Stalk,
        Balance,
        Sidle
    }

    /// <summary>
    /// Static, so it fires once for every PlayerMovement that runs Start, and subscribers cannot
    /// tell which one raised it.
    /// </summary>
    public delegate void DefaultSet();
    public static event DefaultSet defaultSet;

    /// <summary>
    /// Carries the player's position when the sound was made, the same volume the NoiseManager
    /// gets, and the deltaDist the caller passed.
    /// </summary>
    public delegate void PlayerMadeSound(Vector3 position, float volume, float deltaDist);
    public static event PlayerMadeSound playerMadeSound;

    [Header("References")]
    public Rigidbody myRB;
    public Collider myCol;
    public PhysicMaterial defaultPhysicsMaterial;
    public string rollingSound;

    [Header("Speeds")]
    public float walkSpeed = 2f;
    public float sneakSpeed = 1f;
    public float balanceSpeed = 1f;
    public float acceleration = 10f;
    public float turnSpeed = 350f;
    public bool faceCameraDirection;

    [Header("Jumping")]
    public float minJumpForce = 3f;
    public float maxJumpForce = 5f;
    public float timeToMaxJump = 0.25f;
    public bool instantJump;
    public bool startFullForceSubtract;
    public bool additiveForceJump;
    public float maxJumpVelocitySquared = 9f;

    [Header("Air Control")]
    public float horizontalAirControlForce = 5f;
    public float verticalAirControlForce;
    public bool airControlFollow;
    public float maxAirVelocitySquared = 9f;
    public float airBrakeStrength = 1f;

    [Header("Scrambling")]
    public float maxVerticalForce;
    public float accelerationVerticalForce;

    [Header("State")]
    public bool isGrounded;
    public bool isJumping;
    public bool leftGround;
    public float timeInAir;
    public float forwardSpeed;
    public float turnAngle;
    public float m_TerrainSpeedModifier = 1f;
    public bool toggleSneak;
    public bool forceSneak;
    public bool makeHidden;
    public bool preventForward;
    public bool preventBack;
    public bool usingMobilitySpot;
    public bool onLadder;
    public bool inSpyglass;
    public bool inSidleArea;
    public int ladderPosition;
    public List<GameObject> ladderMatchTargets = new List<GameObject>();
    public List<Collider> currentBalanceTriggers = new List<Collider>();

    /// <summary>
    /// True while at least one balance trigger is listed; a null or empty list gives false.
    /// </summary>
    public bool inBalanceArea
    {
        get
        {
            return currentBalanceTriggers != null && currentBalanceTriggers.Count > 0;
        }
    }

    // PlayerMovement_Base declares these again with its own types (the movement mode, the animation); through a PlayerMovement they read these.
    public MovementMode currentMovementMode { get; set; }
    public PlayerAnimation myPlayerAnimation { get; set; }

    // PlayerMovement_Scout declares these again (scurrying, ledges, scrambling, rolling, the tool camera): through a PlayerMovement they are the scout's.
    PlayerMovement_Scout scout { get { return this as PlayerMovement_Scout; } }
    public Camera specialCamera { get { return scout != null ? scout.specialCamera : null; } set { if (scout != null) scout.specialCamera = value; } }
    public float scurrySpeed { get { return scout != null ? scout.scurrySpeed : 0f; } set { if (scout != null) scout.scurrySpeed = value; } }
    public float shimmySpeed { get { return scout != null ? scout.shimmySpeed : 0f; } set { if (scout != null) scout.shimmySpeed = value; } }
    public bool onLedge { get { return scout != null && scout.onLedge; } set { if (scout != null) scout.onLedge = value; } }
    public bool climbingUpLedge { get { return scout != null && scout.climbingUpLedge; } set { if (scout != null) scout.climbingUpLedge = value; } }
    public bool droppingOffLedge { get { return scout != null && scout.droppingOffLedge; } set { if (scout != null) scout.droppingOffLedge = value; } }
    public bool isScrambling { get { return scout != null && scout.isScrambling; } set { if (scout != null) scout.isScrambling = value; } }
    public bool isRolling { get { return scout != null && scout.isRolling; } set { if (scout != null) scout.isRolling = value; } }

    /// <summary>
    /// Cleared by ResetMyTrigger.
    /// </summary>
    protected Collider currentTrigger;
    /// <summary>
    /// Null until SetControlPath is called, and again after ForceUnsetControlPath.
    /// </summary>
    protected CinemachinePath currentControlPath;

    protected virtual void Start()
    {
        if (defaultSet != null)
        {
            defaultSet();
        }
    }

    public void SetControlPath(CinemachinePath controlPath)
    {
        currentControlPath = controlPath;
    }

    public void ForceUnsetControlPath()
    {
        currentControlPath = null;
    }

    /// <summary>
    /// Gives -1 when there is no manager instance; otherwise it gives whatever the manager returns
    /// for the current path, which may be null.
    /// </summary>
    public int GetControlPathManagerIndex()
    {
        if (Singleton<PlayerMovementControlPathManager>.instance == null)
        {
            return -1;
        }

        return Singleton<PlayerMovementControlPathManager>.instance.GetIndexOfControlPath(currentControlPath);
    }

    public void ResetMyTrigger()
    {
        currentTrigger = null;
    }

    /// <summary>
    /// StopAllCoroutines stops only the coroutines started on this component, not those on other
    /// components of the object.
    /// </summary>
    public virtual void StopAndNullCoroutines()
    {
        StopAllCoroutines();
    }

    // A footstep or other movement noise: heard by the AI through the NoiseManager and the playerMadeSound event, unless the player is hidden.
    protected void MakePlayerSound(float volume, float deltaDist)
    {
        // A hidden player reaches neither the NoiseManager nor the event.
        if (makeHidden)
        {
            return;
        }

        // A missing NoiseManager skips only that step; the event below still fires.
        if (Singleton<NoiseManager>.instance != null)
        {
            Singleton<NoiseManager>.instance.MakeNoiseAt(transform.position, volume, NoiseManager.NoiseType.Player);
        }

        if (playerMadeSound != null)
        {
            playerMadeSound(transform.position, volume, deltaDist);
        }
    }
}
