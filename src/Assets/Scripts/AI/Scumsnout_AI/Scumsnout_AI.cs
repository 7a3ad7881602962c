/*
 * Scumsnout rat AI that adds a timed-wait patrol state, a stun after charging into something, and
 * a straight-line charge coroutine. A charge starts from a loud rat distraction noise or, in the
 * OtterDen config, from trying to capture the player. chargingCoroutine doubles as the is-charging
 * flag. The charge turns toward the target, slides past it and ends by resetting awareness and the
 * AI. A collision can stop it first; OnCollisionEnter then does the same reset and either kills
 * the player or stuns Scumsnout, and while stunned Update skips all base AI work.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class Scumsnout_AI : Rat_AI
{
    public enum ScumsnoutConfig
    {
        BaseRat,
        Pontedaria,
        OtterDen,
    }
    [Header("Scumsnout Options")]
    [Tooltip("Configuration will create different behaviors for each AI state")]
    public ScumsnoutConfig config;

    [Tooltip("Distance past the player Scumsnout will slide")]
    public float slideDistance = 2f;
    [Tooltip("Charging speed in m/s")]
    public float chargeSpeed = 10f;
    [Tooltip("Maximum distance Scumsnout can charge. Setting to 0 or less makes it unlimited")]
    public float chargeDistance = 0f;
    [Tooltip("If this is turned off, Scumsnout's charge won't reset the player.")]
    public bool lethalCharge = true;

    [Tooltip("Is Scumsnout currently stunned?")]
    public bool stunned = false;
    [Tooltip("Time that Scumsnout will be stunned when running into an object while charging")]
    public float timeStunned = 5f;

    [Tooltip("If this is checked, it will make sure Scumsnouts vision collider stays off")]
    public bool blind = false;

    [SoundGroup]
    public string chargeTargetAudio;

    [Header("Timed Patrol Variables")]
    [ShowOnly]
    public float timeDelay = 0f;
    public float minTimeDelay = 5f;
    public float maxTimeDelay = 10f;

    /// <summary>
    /// Non-null while a charge runs; the charge's end and both collision branches set it back to
    /// null, and new charges are refused while it is set.
    /// </summary>
    private Coroutine chargingCoroutine;

    /// <summary>
    /// Seconds spent in the current stun, counted up in Update.
    /// </summary>
    private float timeStunnedElapsed = 0f;

    protected ScumsnoutAnimation myScumsnoutAnimation;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (myAnimationScript != null)
        {
            // The explicit cast requires the animation script to be a ScumsnoutAnimation.
            myScumsnoutAnimation = (ScumsnoutAnimation)myAnimationScript;
        }
    }

    protected override void Update()
    {
        if (stunned)
        {
            // base.Update is skipped entirely while stunned, so no AI decisions run, and velocity
            // is zeroed every frame so physics cannot push Scumsnout.
            myRigidbody.velocity = Vector3.zero;

            if (timeStunnedElapsed > timeStunned)
            {
                timeStunnedElapsed = 0f;
                ChangeStun(false);
                // Ending a stun always puts Scumsnout on layer 14; a collision stun had moved it
                // to layer 0.
                gameObject.layer = 14;
            }
            else
            {
                timeStunnedElapsed += Time.deltaTime;
            }
        }
        else
        {
            base.Update();
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        // Collisions only matter mid-charge; both branches stop the coroutine themselves, so
        // ChargeTarget's own cleanup never runs and is repeated here.
        if (collision.gameObject.tag == "Player")
        {
            if (chargingCoroutine != null)
            {
                StopCoroutine(chargingCoroutine);
                SetPlayerAwareness(0f);
                sawPlayer = false;

                RemoveCurrentBehaviour();
                ResetAI();
                chargingCoroutine = null;
                // With lethalCharge off the charge still ends and the AI resets, but the player
                // survives.
                if (lethalCharge)
                {
                    Singleton<DeathManager>.instance.PlayerDeath(DeathManager.PlayerDeathCause.ScumsnoutCharge);
                }
            }
        }
        else
        {
            if (chargingCoroutine != null)
            {
                StopCoroutine(chargingCoroutine);
                SetPlayerAwareness(0f);
                sawPlayer = false;

                RemoveCurrentBehaviour();
                ResetAI();
                chargingCoroutine = null;

                myRigidbody.velocity = Vector3.zero;
                // Running into anything other than the player stuns Scumsnout and triggers any
                // ActivateBasedOnCounter on the struck object.
                ChangeStun(true);
                gameObject.layer = 0; //"Default"

                ActivateBasedOnCounter activateBasedOnCounter = collision.gameObject.GetComponent<ActivateBasedOnCounter>();
                if (activateBasedOnCounter != null)
                {
                    activateBasedOnCounter.Activate();
                }

                // Stops the run animation that ChargeTarget set to 1 every frame.
                myAnimator.SetFloat("Forward", 0f);
            }
        }
    }

    [ContextMenu("Stun Me")]
    private void DebugStun()
    {
        ChangeStun(true);
    }

    protected void ChangeStun(bool newState)
    {
        if (myScumsnoutAnimation != null)
        {
            // Only a fresh stun restarts the timer and plays the hit reaction; ending a stun, or
            // stunning again while already stunned, goes to SetStunned instead; with no animation
            // component only the flag changes.
            if (!stunned && newState)
            {
                timeStunnedElapsed = 0f;
                myScumsnoutAnimation.GetHit(true);
            }
            else
            {
                myScumsnoutAnimation.SetStunned(newState);
            }
        }

        stunned = newState;
    }

    protected override void DecideAIState()
    {
        base.DecideAIState();

        // Runs after each base decision, so any vision colliders the base turned on are switched
        // off again.
        if (blind)
        {
            myAIVision.SetCollidersActiveStatus(false);
        }
    }

    protected override AIEnum.AIState UpdateAIState()
    {
        AIEnum.AIState newState = base.UpdateAIState();

        if (currentTarget != null)
        {
            // A WaitForTime target forces timedWait over whatever the base chose; other target
            // types keep the base result.
            AITargetManager.AITargetType targetType = currentTarget.myType;
            switch (targetType)
            {
                case AITargetManager.AITargetType.WaitForTime:
                    newState = AIEnum.AIState.timedWait;
                    break;
                default:
                    break;
            }
        }

        return newState;
    }

    protected override void SetBehaviours()
    {
        switch (myState)
        {
            case AIEnum.AIState.timedWait:
                // Order matters: walk to the target, roll a delay once, then count it down.
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.setDelayTime);
                myBehaviours.Add(AIEnum.AIBehaviours.timeDelay);
                break;
            default:
                base.SetBehaviours();
                break;
        }
    }

    protected override void Act(AIEnum.AIBehaviours behaviour)
    {
        switch (behaviour)
        {
            case AIEnum.AIBehaviours.setDelayTime:
                // Rolled once and removed at once so the countdown behaviour runs next; with the
                // defaults the float Random.Range gives 5 to 10 s.
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                SetDelayTime();
                break;
            case AIEnum.AIBehaviours.timeDelay:
                ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                DelayForAmountOfTime();
                break;
            default:
                base.Act(behaviour);
                break;
        }
    }

    private void SetDelayTime()
    {
        timeDelay = Random.Range(minTimeDelay, maxTimeDelay);
        RemoveCurrentBehaviour();
    }

    private void DelayForAmountOfTime()
    {
        // Counts down per frame; once at or below zero both the behaviour and the WaitForTime
        // target are dropped so the AI moves on.
        if (timeDelay > 0)
        {
            timeDelay -= Time.deltaTime;
        }
        else
        {
            RemoveCurrentBehaviour();
            RemoveCurrentTarget(true);
        }
    }

    protected override void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        // A loud distraction starts a charge at the current target of any type, only if a target
        // exists and no charge is running; the noise position is not used.
        if (type == NoiseManager.NoiseType.LoudRatDistraction)
        {
            if (chargingCoroutine == null)
            {
                if (currentTarget != null)
                {
                    chargingCoroutine = StartCoroutine(ChargeTarget());
                }
            }
        }
        else
        {
            base.NoiseManager_noiseMadeAt(position, volume, type);
        }
    }

    protected override void ProcessCapturePlayerState()
    {
        switch (config)
        {
            // OtterDen queues only capturePlayer, which leads to TryCapturePlayer starting a
            // charge instead of the base capture.
            case ScumsnoutConfig.OtterDen:
                myBehaviours.Add(AIEnum.AIBehaviours.capturePlayer);
                break;
            default:
                base.ProcessCapturePlayerState();
                break;
        }
    }

    protected override void TryCapturePlayer()
    {
        switch (config)
        {
            case ScumsnoutConfig.OtterDen:
                // Repeated capture attempts during a running charge do nothing.
                if (chargingCoroutine == null)
                {
                    StartChargingPlayer();
                }
                break;
            default:
                CapturePlayer();
                break;
        }
    }

    protected void StartChargingPlayer()
    {
        // Charging needs a Player-type target and no running charge; otherwise awareness, target
        // and AI state are reset.
        if (currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Player && chargingCoroutine == null)
        {
            chargingCoroutine = StartCoroutine(ChargeTarget());
        }
        else
        {
            SetPlayerAwareness(0f);
            sawPlayer = false;

            RemoveCurrentTarget();
            ResetAI();
            if (currentTarget == null)
            {
                Debug.LogWarning("Tried to charge player, but had no target.", this);
            }
            else if (currentTarget.myType != AITargetManager.AITargetType.Player)
            {
                Debug.LogWarning("Tried to charge player, but target type wasn't set to player.", this);
            }
        }
    }

    protected IEnumerator ChargeTarget()
    {
        WaitForEndOfFrame waitForFrame = new WaitForEndOfFrame();

        // rotating stays true for the whole turn; one frame passes before the starting facing is
        // read.
        rotating = true;

        yield return null;
        Vector3 forwardVector = transform.forward;

        Vector3 dirVector = currentTarget.transform.position - transform.position;

        // Copying the current forward y keeps the charge level with Scumsnout's facing instead of
        // tilting toward the target's height.
        dirVector.y = transform.forward.y;

        float timeToTurn = 0f;
        // timeToTurn grows by four times the frame time, so the turn takes about a quarter second,
        // e.g. 15 frames at 60 fps.
        while (timeToTurn < 1f)
        {
            timeToTurn += Time.deltaTime * 4f;

            transform.forward = Vector3.Lerp(forwardVector, dirVector, timeToTurn);

            yield return waitForFrame;
        }

        //Give the turn 1 extra frame to make sure we don't end up with a stupid angle
        yield return waitForFrame;

        transform.forward = dirVector;

        yield return null;

        rotating = false;

        Vector3 startingLocation = transform.position;

        //Try and move a bit past the target
        Vector3 movesToPosition = Vector3.zero;
        // Aims at the nearest NavMesh point within 5 units of the target so the line ends on
        // walkable ground; if none is found the raw target position is used.
        if (NavMesh.SamplePosition(currentTarget.transform.position, out NavMeshHit hit, 5, NavMesh.AllAreas))
        {
            movesToPosition = hit.position;
        }
        else
        {
            movesToPosition = currentTarget.transform.position;
        }
        Vector3 direction = (movesToPosition - startingLocation).normalized;
        // Slowing starts one slideDistance past the target and the end point lies a second
        // slideDistance further: with 8 units to the target and slide 2, slowing starts at 10 and
        // the charge ends at 12.
        float targetDistance = (movesToPosition - startingLocation).magnitude + slideDistance;
        float moveTargetDistance = targetDistance + slideDistance;
        Vector3 chargePositionLocation = startingLocation + direction * moveTargetDistance;

        //Lerp from here to the generated point
        float t = 0f;
        float distance = Vector3.Distance(startingLocation, chargePositionLocation);
        // A positive chargeDistance cuts the path short along the same direction; if the cut falls
        // before targetDistance the slowdown branch is never reached.
        if (chargeDistance > 0 && distance > chargeDistance)
        {
            distance = chargeDistance;
            chargePositionLocation = startingLocation + direction * distance;
        }

        if (!string.IsNullOrEmpty(chargeTargetAudio))
        {
            MasterAudio.PlaySoundAndForget(chargeTargetAudio);
        }

        // t advances by chargeSpeed / distance per second, so the unslowed run lasts distance /
        // chargeSpeed seconds, 12 / 10 = 1.2 s in the example above.
        while (t < 1)
        {
            float distanceToSlideModifier = 1;
            if ((transform.position - startingLocation).magnitude > targetDistance)
            {
                float travelDistance = (transform.position - startingLocation).magnitude;
                // Inside the slide the step scales by the fraction of slide left: 1 unit into a
                // 2-unit slide gives 0.5, and the 0.1 floor keeps t reaching 1.
                float distanceIntoSlide = slideDistance - (travelDistance - targetDistance);
                distanceToSlideModifier = distanceIntoSlide / slideDistance;

                t += Time.deltaTime * chargeSpeed / distance * Mathf.Max(0.1f, distanceToSlideModifier);
            }
            else
            {
                t += Time.deltaTime * chargeSpeed / distance;
            }
            myAnimator.SetFloat("Forward", 1f);
            if (myNavMeshAgent != null && myNavMeshAgent.isOnNavMesh)
            {
                // Warping keeps the NavMeshAgent in step with the moved position; off the NavMesh
                // the transform is moved directly.
                myNavMeshAgent.Warp(Vector3.Lerp(startingLocation, chargePositionLocation, t));
            }
            else
            {
                transform.position = Vector3.Lerp(startingLocation, chargePositionLocation, t);
            }

            yield return waitForFrame;
        }

        // Normal end of a charge: the same reset as the collision path, with no death or stun.
        myAnimator.SetFloat("Forward", 0f);
        SetPlayerAwareness(0f);
        sawPlayer = false;

        RemoveCurrentTarget();
        RemoveCurrentBehaviour();
        ResetAI();
        chargingCoroutine = null;
    }
}
