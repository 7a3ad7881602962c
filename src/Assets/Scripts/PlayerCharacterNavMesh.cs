/*
 * Navmesh variant of the per-step movement. It follows the same sequence as the other movement
 * override but works in the character's own local frame. A failed edge probe switches the
 * NavMeshAgent off for at least half a second instead of cutting forward speed. Its CanMoveTo
 * replaces the inherited check with a single downward raycast. The agent comes back only once the
 * character is grounded with gravity on.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Animator))]

public class PlayerCharacterNavMesh : PlayerCharacter
{
    public NavMeshAgent m_navMeshAgent;
    public float nextCheck;

    public override void Move(Vector3 move, bool sneak, Vector2 adjustedInput)
    {



        if (debug)
            Debug.Log("PlayerCharacter.Move(" + move + ", " + sneak + ")");

        // save real input before doing math
        m_AdjustedInput = adjustedInput;
        // convert the move amount into a move vector
        if (move.magnitude > 1f) move.Normalize();
        Vector3 localMove = transform.InverseTransformDirection(move);

        CheckGroundStatus();
        localMove = Vector3.ProjectOnPlane(localMove, m_GroundNormal);
        m_TurnAmount = Mathf.Atan2(localMove.x, localMove.z);
        m_ForwardAmount = localMove.z * m_TerrainSpeedModifier;

        // calculate new position
        Vector3 castOriginPoint = transform.position + (move.normalized * edgeCastOffset.z) + new Vector3(0, edgeCastOffset.y, 0);
        Vector3 normalizedCrossDown = Vector3.Cross(move.normalized, Vector3.up).normalized;

        if (!CanMoveTo(castOriginPoint) || !CanMoveTo(castOriginPoint + normalizedCrossDown * edgeCastOffset.x) || !CanMoveTo(castOriginPoint - normalizedCrossDown * edgeCastOffset.x))
        {
            m_navMeshAgent.enabled = false;
            // Each failed probe pushes the re-enable time half a second ahead, so the agent stays
            // off for as long as the edge is still detected.
            nextCheck = Time.time + 0.5f;
        }
        else if (! m_navMeshAgent.enabled && m_IsGrounded && m_Rigidbody.useGravity && nextCheck < Time.time)
        {
            // Reached only when all probes pass, the agent is off, the character is grounded with
            // gravity and the cooldown has run out; m_ForwardAmount is never zeroed in this class.
            m_navMeshAgent.enabled = true;
        }

        if (sneak && m_CurrentMovementMode != MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Sneaking);
        }
        if(!sneak && m_CurrentMovementMode == MovementMode.Sneaking)
        {
            ChangeMovementMode(MovementMode.Normal);
        }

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

    /// <summary>
    /// Ground exists at a point when a ray cast straight down from it hits something in
    /// edgeCastMask within edgeCastDistance; a miss sets againstEdge and returns false.
    /// </summary>
    protected override bool CanMoveTo(Vector3 position)
    {
        Ray castStart = new Ray(position, Vector3.down);
        RaycastHit hit = new RaycastHit();
        if(Physics.Raycast(castStart, out hit, edgeCastDistance, edgeCastMask))
        {
            return true;
        }
        if(debug)
        {
            // Drawn only for misses, the red line shows the full probe length that found nothing.
            Debug.DrawLine(castStart.origin, castStart.origin + castStart.direction * edgeCastDistance, Color.red);
        }
        againstEdge = true;
        return false;
    }
}
