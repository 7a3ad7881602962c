/*
 * Drives an owl that swoops at points, snatches or scatters colliders tagged "AI", and carries the
 * player to a destination. Public calls choose a target and cross-fade an animator state.
 * Animation events (PickUpPlayer, DropOffPlayer, MaskAttack, GrabAttack, Escape) then do the
 * gameplay work at set moments in each clip. Coroutines bend root motion onto the target with
 * MatchTarget, but only after the cross-fade has ended. Grab attacks are counted per location, and
 * at maxAttacksPerLocation the owl waits for its circling state and fires the next transport
 * Activatable. Owl_AI_Savable stores that index and count in the save data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;

public class Owl_AI : MonoBehaviour
{
    #region Member

    public Animator myAnimator;
    public Rigidbody myRigidbody;
    public AITarget myAttackTarget;

    /// <summary>
    /// Animator state names and one bool parameter; they must match the controller exactly, since
    /// CrossFadeInFixedTime, IsName and SetBool look them up by string.
    /// </summary>
    const string a_circle = "Circling", a_attack = "Swoop Attack", a_transport = "Pick Up Player", b_archer = "Archer In Target";

    /// <summary>
    /// Scratch vector for editing a copy of position or Euler angles, since Transform hands these
    /// out as copies that must be written back whole.
    /// </summary>
    Vector3 manipulationVector;
    /// <summary>
    /// Used two ways: GoIdle sets it as an absolute world height, while OrientAttack adds it to the
    /// target's height.
    /// </summary>
    public float IdleHeight;
    Vector3 attackTargetPoint;
    Transform transportDestination;
    GameObject transitionGO;

    /// <summary>
    /// Last overlap result. AttackPosition fills it around the target point and IsArcherPresent()
    /// refills it around the owl; GrabAttack acts on whatever it holds at that moment.
    /// </summary>
    Collider[] targetColliders;
    List<Vector3> victimPositions;
    /// <summary>
    /// True while the claw rat is shown for a grab; GoIdle clears it only when it can hand the rat
    /// to myVictimManagement.
    /// </summary>
    bool grabbedRat;

    public float attackRange;
    public LayerMask attackLayerMask;
    [Header("Attacking")]
    public ParticleSystem myAttackPS;
    public GameObject clawRat;
    public OwlVictimManagement myVictimManagement;
    /// <summary>
    /// When true, MaskAttack and GrabAttack skip their effects; it is only re-checked while false,
    /// so it stays set until AttackPosition recomputes it.
    /// </summary>
    bool archerBlocking;

    [Header("Transporting")]
    public List<Activatable> owlTransportActivatables;
    /// <summary>
    /// Next entry of owlTransportActivatables to fire; saved and restored by Owl_AI_Savable.
    /// </summary>
    public int currentActivatableIndex;
    public int maxAttacksPerLocation = 3;
    /// <summary>
    /// Grab attacks made since the last transport; reset only when a transport Activatable fires.
    /// </summary>
    public int attacksAtCurrentLocation;
    /// <summary>
    /// Non-null while TransportPlayerToNextLocation is waiting, so repeated grabs do not start a
    /// second one.
    /// </summary>
    Coroutine transportCoroutine;

    /// <summary>
    /// Set when an attack starts and cleared only by GoIdle, so further attack requests are ignored
    /// until the owl goes idle.
    /// </summary>
    bool _currentlyAttacking;
    public bool currentlyAttacking { get { return _currentlyAttacking; } }

    /// <summary>
    /// When neither an entry nor a default entry point is set, OrientAttack raises the owl above
    /// the target; the exit point is where SyncExit steers the root.
    /// </summary>
    Transform entryPoint, exitPoint, defaultEntryPoint, defaultExitPoint;
    Vector3 exitRotation;

    Rat_Archer_AI archerCheck;

    #endregion

    #region Main

    void Start()
    {
        currentActivatableIndex = 0;
        attacksAtCurrentLocation = 0;
    }

    /// <summary>
    /// Leaves attack mode and snaps the owl to IdleHeight, keeping x and z; a rat held in the claw
    /// is handed back through myVictimManagement.DropRat.
    /// </summary>
    [ContextMenu("Go to Idle State")]
    public void GoIdle()
    {
        _currentlyAttacking = false;

        manipulationVector = transform.position;
        manipulationVector.y = IdleHeight;
        transform.position = manipulationVector;

        if (clawRat != null)
            clawRat.SetActive(false);

        if (grabbedRat)
        {
            if (myVictimManagement != null)
            {
                grabbedRat = false;
                myVictimManagement.DropRat();
            }
        }
    }

    #endregion

    #region Transport Player

    /// <summary>
    /// Nothing happens unless PlayerManager is initialised. Faces the player, stores the
    /// destination and transition object for the PickUpPlayer and DropOffPlayer events, and plays
    /// the pick-up with root matching toward the player.
    /// </summary>
    public void Transport(Transform newDestination, GameObject newTransitionGO)
    {
        if (Singleton<PlayerManager>.instance_Initialised)
        {
            transportDestination = newDestination;
            transitionGO = newTransitionGO;

            OrientAttack(Singleton<PlayerManager>.instance.player.transform.position);

            myAnimator.CrossFadeInFixedTime(a_transport, 0.25f);
            StartCoroutine(SyncAttack());
        }
    }

    #region Animation Event
    /// <summary>
    /// Animation event: fades to black and hides the player when a destination is set. With a
    /// transition object, that object is shown and the drop-off waits for the DropOffPlayer event;
    /// without one, a 1.24 second wait calls DropOffPlayer.
    /// </summary>
    public void PickUpPlayer()
    {
        ScreenFade.TransitionFade(0.25f, 1f, 0.7f, Color.black);

        if (transportDestination != null && Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
            Singleton<PlayerManager>.instance.player.SetActive(false);

        if (transitionGO != null)
            transitionGO.SetActive(true);
        else
            StartCoroutine(temporaryFlightWait());
    }
    #endregion

    private IEnumerator temporaryFlightWait()
    {
        yield return new WaitForSeconds(1.24f);

        DropOffPlayer();
    }

    #region Animation Event
    /// <summary>
    /// Animation event, also reached from temporaryFlightWait: shows the player at the destination
    /// and clears the transport state.
    /// </summary>
    public void DropOffPlayer()
    {
        StopCoroutine(temporaryFlightWait());

        if (transportDestination != null && Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
        {
            Singleton<PlayerManager>.instance.player.SetActive(true);
            // GoIdle below replaces this y with IdleHeight, so only x and z remain: a destination
            // at (5, 0, 8) with IdleHeight 6 leaves the owl at (5, 6, 8).
            transform.position = transportDestination.position + Vector3.up * 2f;
            Singleton<PlayerManager>.instance.player.transform.position = transportDestination.position;
        }

        if (transitionGO != null)
        {
            transitionGO.SetActive(false);
            transitionGO = null;
        }

        GoIdle();
        // With the destination cleared, a repeated event cannot move or hide the player again
        // until Transport sets a new one.
        transportDestination = null;
    }
    #endregion

    #endregion

    #region Attack Position
    /// <summary>
    /// Fallback entry and exit points for later attacks that pass none.
    /// </summary>
    public void NewDefaultEntryExit(Transform newDefaultEntry, Transform newDefaultExit)
    {
        defaultEntryPoint = newDefaultEntry;
        defaultExitPoint = newDefaultExit;
    }

    /// <summary>
    /// Ignored while an attack is running. Stores this attack's entry and exit, faces the owl at
    /// the point and plays the swoop with root matching.
    /// </summary>
    public void AttackPositionFromToPoint(Vector3 attackPoint, Transform newEntryPoint, Transform newExitPoint)
    {
        if (!_currentlyAttacking)
        {
            _currentlyAttacking = true;

            entryPoint = newEntryPoint;
            exitPoint = newExitPoint;

            OrientAttack(attackPoint);

            myAnimator.CrossFadeInFixedTime(a_attack, 0.25f);
            StartCoroutine(SyncAttack());
        }
    }

    /// <summary>
    /// The overlap runs at the target point, so the archer check and the animator's archer flag
    /// reflect colliders there. Null entry and exit make the default points apply.
    /// </summary>
    public void AttackPosition(Vector3 attackPoint)
    {
        targetColliders = Physics.OverlapSphere(attackPoint, attackRange, attackLayerMask, QueryTriggerInteraction.Ignore);

        archerBlocking = IsArcherPresent(targetColliders);
        if (myAnimator != null)
            myAnimator.SetBool(b_archer, archerBlocking);

        AttackPositionFromToPoint(attackPoint, null, null);
    }

    /// <summary>
    /// Records the point for SyncAttack. With no entry point of any kind, the owl is lifted to
    /// IdleHeight above the target: a target at y 3 with IdleHeight 10 puts the owl at y 13.
    /// </summary>
    void OrientAttack(Vector3 attackPoint)
    {
        attackTargetPoint = attackPoint;

        if(entryPoint == null && defaultEntryPoint == null)
        {
            manipulationVector = transform.position;
            manipulationVector.y = attackPoint.y + IdleHeight;
            transform.position = manipulationVector;
        }

        // LookAt turns the owl fully, but only its yaw is copied back, so pitch and roll stay as
        // they were.
        manipulationVector = transform.eulerAngles;
        transform.LookAt(attackPoint);
        manipulationVector.y = transform.eulerAngles.y;
        transform.eulerAngles = manipulationVector;
    }

    /// <summary>
    /// The first yield lets the cross-fade begin; the loop then waits for the transition to end so
    /// the current state is the one just started.
    /// </summary>
    IEnumerator SyncAttack()
    {
        yield return null;
        while (myAnimator.IsInTransition(0))
        {
            yield return new WaitForEndOfFrame();
            yield return null;
        }

        // Matches root position fully and ignores rotation, from the current normalized time to
        // 0.5, so the root reaches the target halfway through the clip.
        myAnimator.MatchTarget(attackTargetPoint, transform.rotation,
                                   AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 0f),
                                   myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.5f);
    }

    /// <summary>
    /// Same wait as SyncAttack, then steers the root to the exit point by 0.95 of the clip, falling
    /// back to the default exit when this attack set none.
    /// </summary>
    IEnumerator SyncExit()
    {
        yield return null;
        while (myAnimator.IsInTransition(0))
        {
            yield return new WaitForEndOfFrame();
            yield return null;
        }

        if (exitPoint == null && defaultExitPoint != null)
            exitPoint = defaultExitPoint;

        // Only the yaw toward the exit is kept in exitRotation; the owl's rotation is restored at
        // once, and MatchTarget turns it there over the clip.
        manipulationVector = transform.eulerAngles;
        exitRotation = manipulationVector;

        transform.LookAt(exitPoint);
        exitRotation.y = transform.eulerAngles.y;
        transform.eulerAngles = manipulationVector;

        myAnimator.MatchTarget(exitPoint.position, Quaternion.Euler(exitRotation),
                               AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f),
                               myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.95f);
    }
    #endregion

    #region Animation Events - Attack
    /// <summary>
    /// Animation event: plays the attack particles unless an archer is found near the owl.
    /// </summary>
    public void MaskAttack()
    {
        if (!archerBlocking)
            archerBlocking = IsArcherPresent();

        if (!archerBlocking && myAttackPS != null)
            myAttackPS.Play();
    }

    /// <summary>
    /// Animation event for the grab. Unless an archer blocks, each collider tagged "AI" is hidden
    /// and its position kept. The claw rat is shown, the first position is dropped as the one in
    /// the claw, and the rest are scattered from the owl.
    /// </summary>
    public void GrabAttack()
    {
        // When not already blocked, this refreshes targetColliders around the owl, so the grab
        // below acts on what is there now.
        if (!archerBlocking)
            archerBlocking = IsArcherPresent();

        if (!archerBlocking)
        {
            if (victimPositions == null)
                victimPositions = new List<Vector3>();

            victimPositions.Clear();

            for (int i = 0; i < targetColliders.Length; i++)
            {
                if (targetColliders[i].tag == "AI")
                {
                    targetColliders[i].gameObject.SetActive(false);
                    victimPositions.Add(targetColliders[i].transform.position);

                    if(clawRat != null)
                    {
                        clawRat.SetActive(true);
                        grabbedRat = true;
                    }
                }
            }

            if(victimPositions.Count > 0)
            {
                victimPositions.RemoveAt(0);

                if(myVictimManagement != null)
                {
                    myVictimManagement.ScatterRats(transform.position, victimPositions);
                }
            }
        }
        
        // Counted even when an archer blocks. With maxAttacksPerLocation 3, the third grab starts
        // the transport coroutine.
        attacksAtCurrentLocation++;
        if(attacksAtCurrentLocation >= maxAttacksPerLocation)
        {
            if(transportCoroutine == null)
                transportCoroutine = StartCoroutine(TransportPlayerToNextLocation());
        }

        if (exitPoint != null || defaultExitPoint != null)
            StartCoroutine(SyncExit());
    }

    /// <summary>
    /// Overlaps around the owl and replaces targetColliders with the result.
    /// </summary>
    public bool IsArcherPresent()
    {
        targetColliders = Physics.OverlapSphere(transform.position, attackRange, attackLayerMask, QueryTriggerInteraction.Ignore);

        return IsArcherPresent(targetColliders);
    }

    /// <summary>
    /// True on the first collider tagged "AI" that carries Rat_Archer_AI, which is also handed
    /// myAttackTarget. The parameter hides the field of the same name.
    /// </summary>
    public bool IsArcherPresent(Collider[] targetColliders)
    {
        bool targetIsInPlace = false;

        archerCheck = null;
        for (int i = 0; i < targetColliders.Length; i++)
        {
            if (targetColliders[i].tag == "AI")
            {
                archerCheck = targetColliders[i].gameObject.GetComponent(typeof(Rat_Archer_AI)) as Rat_Archer_AI;
                if(archerCheck != null)
                {
                    if(myAttackTarget != null)
                        archerCheck.ReceiveTarget(myAttackTarget);

                    targetIsInPlace = true;
                    break;
                }

            }
        }

        return targetIsInPlace;
    }
    #endregion

    #region Animation Events - Exit
    /// <summary>
    /// Animation event: stops any running match without snapping to its target, then steers toward
    /// the exit if one is known.
    /// </summary>
    public void Escape()
    {
        if (myAnimator != null)
            myAnimator.InterruptMatchTarget(false);

        if (exitPoint != null || defaultExitPoint != null)
            StartCoroutine(SyncExit());
    }
    #endregion

    /// <summary>
    /// Waits until the base layer is in the circling state. If activatables remain, it fires the
    /// next one and resets the count; otherwise the count stays at its limit, so the next grab
    /// starts this again.
    /// </summary>
    private IEnumerator TransportPlayerToNextLocation()
    {
        yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName(a_circle));

        if(owlTransportActivatables != null && owlTransportActivatables.Count > currentActivatableIndex)
        {
            owlTransportActivatables[currentActivatableIndex].Activate();
            currentActivatableIndex++;
            attacksAtCurrentLocation = 0;
        }

        transportCoroutine = null;
    }
}

/// <summary>
/// Persists the owl's transport index and attack count as strings in the save JSON.
/// </summary>
public class Owl_AI_Savable : global::Saveable
{
    #region Member
    [SerializeField] Owl_AI myOwlAI;
    #endregion

    #region Saving & Loading
    public override JSONClass SaveMe()
    {
        JSONClass data = base.SaveMe();

        try
        {
            if(myOwlAI != null)
            {
                data["transportIDX"] = myOwlAI.currentActivatableIndex.ToString();
                data["currentAttacks"] = myOwlAI.attacksAtCurrentLocation.ToString();
            }
        }
        catch (Exception e)
        {
            throw e;
        }

        return data;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            if (myOwlAI != null)
            {
                int tryParse;
                if (Int32.TryParse(loadedData["transportIDX"].Value, out tryParse))
                {
                    myOwlAI.currentActivatableIndex = tryParse;
                }
                else
                {
                    // An unparsable index restarts transports from the first Activatable.
                    myOwlAI.currentActivatableIndex = 0;
                }

                if (Int32.TryParse(loadedData["currentAttacks"].Value, out tryParse))
                {
                    myOwlAI.attacksAtCurrentLocation = tryParse;
                }
                else
                {
                    // An unparsable count loads as the limit, so the next GrabAttack triggers a
                    // transport.
                    myOwlAI.attacksAtCurrentLocation = myOwlAI.maxAttacksPerLocation;
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    #endregion
}
