/*
 * Drives a rigidbody character from a per-frame Move call. Move checks the ground, sets the edge
 * flag from three downward casts ahead of the motion, picks the movement mode, counts down to
 * footstep noise, turns the body and feeds the animator. Actual travel happens in OnAnimatorMove,
 * which turns root motion into rigidbody velocity, so the grounded and edge flags set in Move
 * decide how far the body goes that frame.
 */
using UnityEngine;

// The older player character: turns input into turning, root-motion walking, sneaking and dashing, checks the ground and edges, makes footstep noise and drives the animator.
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Animator))]
public class PlayerCharacter : MonoBehaviour
{
    public enum MovementMode
    {
        Normal,
        Sneaking,
        Dashing
    }

    public bool debug = false;

    [Header("Movement")]
    [SerializeField] float m_MovingTurnSpeed = 360;
    [SerializeField] float m_StationaryTurnSpeed = 180;
    [SerializeField] float m_JumpPower = 6f;
    [Range(1f, 4f)] [SerializeField] float m_GravityMultiplier = 2f;
    [SerializeField] float m_RunCycleLegOffset = 0.2f;
    [SerializeField] float m_GroundCheckDistance = 0.3f;
    public float m_MoveSpeedMultiplier = 1f;
    public float animSpeedMultiplier = 1f;
    public float m_TerrainSpeedModifier = 1f;
    public bool snapToGround;
    public bool m_AnimateVertically;
    public bool m_ApplyAnimatorRootMotion = true;
    public bool m_ControlledJumping;

    [Header("Edges")]
    public float edgeCastDistance = 1f;
    public LayerMask edgeCastMask = ~0;
    public Vector3 edgeCastOffset = new Vector3(0.1f, 0.2f, 0.3f);
    public bool againstEdge;

    [Header("Footstep Noise")]
    public float distanceBetweenSounds = 10f;
    public float distanceToNextSound;
    public float normalVolume = 1f;
    public float sneakSoundMultiplier = 0.5f;
    public float sprintSoundMultiplier = 2f;

    [Header("Personality")]
    public int cvi_banker;
    public int cvi_builder;
    public int cvi_innovator;
    public int cvi_merchant;
    public int tem_supine;
    public int tem_sanguine;
    public int tem_choleric;
    public int tem_melancholy;

    [Header("References")]
    public Animator myAnimator;
    public CapsuleCollider p_Capsule;
    protected Rigidbody m_Rigidbody;

    public bool m_IsGrounded;
    public bool sneaking;
    public bool dashing;
    protected MovementMode m_CurrentMovementMode = MovementMode.Normal;
    protected Vector3 m_GroundNormal = Vector3.up;
    protected float m_TurnAmount;
    protected float m_ForwardAmount;
    protected Vector2 m_AdjustedInput;
    float m_OrigGroundCheckDistance;
    const float k_Half = 0.5f;

    public MovementMode currentMovementMode
    {
        get { return m_CurrentMovementMode; }
    }

    protected virtual void Start()
    {
        if (myAnimator == null)
        {
            myAnimator = GetComponent<Animator>();
        }
        if (p_Capsule == null)
        {
            p_Capsule = GetComponent<CapsuleCollider>();
        }
        m_Rigidbody = GetComponent<Rigidbody>();
        // Rotation is frozen so physics never tips the capsule; turning happens only through
        // transform.Rotate.
        m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        m_OrigGroundCheckDistance = m_GroundCheckDistance;
        distanceToNextSound = distanceBetweenSounds;
    }

    public virtual void Move(Vector3 move, bool sneak, Vector2 adjustedInput)
    {
        if (debug)
            Debug.Log("PlayerCharacter.Move(" + move + ", " + sneak + ")");

        m_AdjustedInput = adjustedInput;
        // Longer inputs are cut to length 1, so oversized input gives no extra speed.
        if (move.magnitude > 1f) move.Normalize();
        Vector3 localMove = transform.InverseTransformDirection(move);

        // Grounding runs first because it resets againstEdge and sets the ground normal that the
        // local move is projected onto next.
        CheckGroundStatus();
        localMove = Vector3.ProjectOnPlane(localMove, m_GroundNormal);
        // This is the angle in radians from the facing direction: a move straight to the right,
        // local (1,0,0), gives about 1.57, and straight ahead gives 0.
        m_TurnAmount = Mathf.Atan2(localMove.x, localMove.z);
        m_ForwardAmount = localMove.z * m_TerrainSpeedModifier;

        // The centre cast starts ahead by offset z and up by offset y, with two more casts offset
        // x to each side; with no input, all three casts meet under the character.
        Vector3 castOriginPoint = transform.position + (move.normalized * edgeCastOffset.z) + new Vector3(0, edgeCastOffset.y, 0);
        Vector3 normalizedCrossDown = Vector3.Cross(move.normalized, Vector3.up).normalized;
        // If any cast finds no ground within edgeCastDistance, forward travel stops, and CanMoveTo
        // has already set againstEdge for OnAnimatorMove.
        if (!CanMoveTo(castOriginPoint) || !CanMoveTo(castOriginPoint + normalizedCrossDown * edgeCastOffset.x) || !CanMoveTo(castOriginPoint - normalizedCrossDown * edgeCastOffset.x))
        {
            m_ForwardAmount = 0;
        }

        // The mode changes only when the sneak input changes, so a dash set elsewhere is not
        // overwritten while sneak stays off.
        if (sneak && m_CurrentMovementMode != MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Sneaking);
        }
        if (!sneak && m_CurrentMovementMode == MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Normal);
        }

        // With the default interval of 10 and full forward input, a noise is made every tenth
        // Move; moving backwards gives a negative forward amount and pushes the next sound further
        // off.
        distanceToNextSound -= m_ForwardAmount;
        if (distanceToNextSound <= 0)
        {
            distanceToNextSound = distanceBetweenSounds;
            float newVolume = normalVolume;
            if (sneaking)
            {
                newVolume *= sneakSoundMultiplier;
            }
            if (dashing)
            {
                newVolume *= sprintSoundMultiplier;
            }
            NoiseManager.instance.MakeNoiseAt(transform.position, newVolume);
        }

        ApplyExtraTurnRotation();

        if (m_IsGrounded)
        {
            HandleGroundedMovement(false);
        }
        else
        {
            HandleAirborneMovement();
        }

        UpdateAnimator(localMove);
    }

    // True when there is ground within edgeCastDistance below the point; otherwise the character stands against an edge.
    protected virtual bool CanMoveTo(Vector3 position)
    {
        RaycastHit hit;
        if (Physics.Raycast(new Ray(position, Vector3.down), out hit, edgeCastDistance, edgeCastMask))
        {
            return true;
        }
        if (debug)
        {
            Debug.DrawLine(position, position + Vector3.down * edgeCastDistance, Color.red);
        }
        // This is the only place the flag is set true; CheckGroundStatus clears it at the start of
        // each Move.
        againstEdge = true;
        return false;
    }

    // Sneaking and normal are always allowed; dashing is refused while sneaking.
    public bool ChangeMovementMode(MovementMode newMode)
    {
        if (newMode == MovementMode.Dashing && m_CurrentMovementMode == MovementMode.Sneaking)
        {
            return false;
        }

        // Both flags come from the one mode, so this never leaves sneaking and dashing set
        // together.
        m_CurrentMovementMode = newMode;
        sneaking = newMode == MovementMode.Sneaking;
        dashing = newMode == MovementMode.Dashing;
        return true;
    }

    public void CheckGroundStatus()
    {
        againstEdge = false;
        // With snapToGround the cast reaches at least as far as the edge casts, so 0.3 and 1 give
        // 1 and the body can be pulled down a step.
        float checkDistance = snapToGround ? Mathf.Max(m_GroundCheckDistance, edgeCastDistance) : m_GroundCheckDistance;
        RaycastHit hitInfo;
        // Starting 0.1 above the feet keeps the ray from beginning below the ground the character
        // stands on.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.1f), Vector3.down, out hitInfo, checkDistance))
        {
            m_GroundNormal = hitInfo.normal;
            m_IsGrounded = true;
            if (snapToGround)
            {
                transform.position = new Vector3(transform.position.x, hitInfo.point.y, transform.position.z);
            }
            if (myAnimator != null)
            {
                // On the ground, root motion follows m_ApplyAnimatorRootMotion; in the air it is
                // always off.
                myAnimator.applyRootMotion = m_ApplyAnimatorRootMotion;
            }
        }
        else
        {
            m_IsGrounded = false;
            m_GroundNormal = Vector3.up;
            if (myAnimator != null)
            {
                myAnimator.applyRootMotion = false;
            }
        }
    }

    protected void ApplyExtraTurnRotation()
    {
        // Lerp clamps the forward amount to 0..1: with the defaults, 0 gives 180, 0.5 gives 270
        // and 1 gives 360, and backward motion turns at the stationary speed.
        float turnSpeed = Mathf.Lerp(m_StationaryTurnSpeed, m_MovingTurnSpeed, m_ForwardAmount);
        transform.Rotate(Vector3.up, m_TurnAmount * turnSpeed * Time.deltaTime);
    }

    protected void HandleGroundedMovement(bool jump)
    {
        // A jump is allowed only when not sneaking and when the base layer is in its Grounded
        // state.
        if (jump && !sneaking && myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Grounded"))
        {
            m_Rigidbody.velocity = new Vector3(m_Rigidbody.velocity.x, m_JumpPower, m_Rigidbody.velocity.z);
            m_IsGrounded = false;
            myAnimator.applyRootMotion = false;
            // The tiny check distance stops the ground check from catching the floor just left.
            m_GroundCheckDistance = 0.1f;
        }
    }

    // Extra gravity for falls; a controlled jump keeps plain gravity so it reaches the height it was given.
    protected void HandleAirborneMovement()
    {
        if (!m_ControlledJumping && m_Rigidbody.useGravity)
        {
            // Adds (multiplier - 1) times gravity on top of the rigidbody's own, so a multiplier
            // of 2 pulls the fall with double gravity.
            Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
            m_Rigidbody.AddForce(extraGravityForce);
        }
        // While rising, 0.01 from the 0.1 start height cannot reach the ground, so a jump is not
        // cut short; falling restores the normal distance.
        m_GroundCheckDistance = m_Rigidbody.velocity.y < 0 ? m_OrigGroundCheckDistance : 0.01f;
    }

    protected void UpdateAnimator(Vector3 move)
    {
        myAnimator.SetFloat("Forward", m_ForwardAmount, 0.1f, Time.deltaTime);
        myAnimator.SetFloat("Turn", m_TurnAmount, 0.1f, Time.deltaTime);
        myAnimator.SetBool("Crouch", sneaking);
        if (!m_AnimateVertically)
        {
            myAnimator.SetBool("OnGround", m_IsGrounded);
            if (!m_IsGrounded)
            {
                myAnimator.SetFloat("Jump", m_Rigidbody.velocity.y);
            }
        }

        // The current state's phase is shifted by the leg offset and wrapped to 0..1: 3.4 plus 0.2
        // gives 0.6, past half, so JumpLeg is minus the forward amount.
        float runCycle = Mathf.Repeat(myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + m_RunCycleLegOffset, 1);
        float jumpLeg = (runCycle < k_Half ? 1 : -1) * m_ForwardAmount;
        if (m_IsGrounded)
        {
            myAnimator.SetFloat("JumpLeg", jumpLeg);
        }

        if (m_IsGrounded && move.magnitude > 0)
        {
            // Speed scaling applies only while grounded and moving; otherwise the animator plays
            // at normal speed.
            myAnimator.speed = animSpeedMultiplier;
        }
        else
        {
            myAnimator.speed = 1;
        }
    }

    // Climbs and jumps take the animation's motion in every axis; on the ground it drives the horizontal velocity, stopped at an edge.
    public void OnAnimatorMove()
    {
        if (myAnimator == null || Time.deltaTime <= 0)
        {
            return;
        }

        if (m_AnimateVertically)
        {
            myAnimator.ApplyBuiltinRootMotion();
        }
        else if (m_IsGrounded && m_ApplyAnimatorRootMotion && !m_ControlledJumping)
        {
            Vector3 v = myAnimator.velocity * m_MoveSpeedMultiplier;
            if (againstEdge)
            {
                v = Vector3.zero;
            }
            // The vertical velocity is kept from the rigidbody so gravity and falling still work.
            v.y = m_Rigidbody.velocity.y;
            m_Rigidbody.velocity = v;
        }
    }
}
