/*
 * Isometric variant of the per-step movement. Each call turns the requested world move into
 * myForwardTransfom's frame and derives turn and forward amounts on the ground plane. It cuts
 * forward motion near edges, keeps the movement mode in step with the sneak flag and emits
 * footstep noise by distance travelled. It then passes control to the inherited grounded or
 * airborne handling and the animator.
 */
using UnityEngine;

public class PlayerCharacterISO : PlayerCharacter
{
    public GameObject myForwardTransfom;


    public override void Move(Vector3 move, bool sneak, Vector2 adjustedInput)
    {



        if (debug)
            Debug.Log("PlayerCharacter.Move(" + move + ", " + sneak + ")");
        
        // save real input before doing math
        m_AdjustedInput = adjustedInput;
        // convert the move amount into a move vector
        if (move.magnitude > 1f) move.Normalize();
        // myForwardTransfom must be assigned; its axes, not the character's, decide what counts as
        // forward here.
        Vector3 localMove = myForwardTransfom.transform.InverseTransformDirection(move); //turn numpad movement into iso movement

        CheckGroundStatus();

        localMove = Vector3.ProjectOnPlane(localMove, m_GroundNormal);
        // Turn angle in radians from local forward: local (1,0,1) gives about 0.785, straight back
        // (0,0,-1) gives π.
        m_TurnAmount = Mathf.Atan2(localMove.x, localMove.z);
        m_ForwardAmount = localMove.z * m_TerrainSpeedModifier;

        // calculate new position
        Vector3 castOriginPoint = transform.position + (move.normalized * edgeCastOffset.z) + new Vector3(0, edgeCastOffset.y, 0);
        Vector3 normalizedCrossDown = Vector3.Cross(move.normalized, Vector3.up).normalized;

        // Probes the point ahead and two points offset sideways by edgeCastOffset.x; if any fails,
        // forward motion is zeroed while m_TurnAmount is kept.
        if (!CanMoveTo(castOriginPoint) || !CanMoveTo(castOriginPoint + normalizedCrossDown * edgeCastOffset.x) || !CanMoveTo(castOriginPoint - normalizedCrossDown * edgeCastOffset.x))
        {
            m_ForwardAmount = 0;
        }

        if (sneak && m_CurrentMovementMode != MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Sneaking);
        }
        if(!sneak && m_CurrentMovementMode == MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Normal);
        }

        // Counts down by the forward amount: at 0.5 per step with distanceBetweenSounds of 3, one
        // noise every 6 steps; the sneak and MobilityMode multipliers stack.
        distanceToNextSound -= m_ForwardAmount;
        if (distanceToNextSound <= 0)
        {
            distanceToNextSound = distanceBetweenSounds;
            float newVolume = normalVolume;
            if (sneak)
            {
                newVolume *= sneakSoundMultiplier;
            }
            if (myAnimator.GetBool("MobilityMode"))
            {
                newVolume *= sprintSoundMultiplier;
            }
            NoiseManager.instance.MakeNoiseAt(transform.position, newVolume);
        }

        // control and velocity handling is different when grounded and airborne:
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
}
