/*
 * A maze variant of Rat_AI that turns detections into a maze restart rather than a chase. Audible
 * noises, scents and sighted refugees each call MaizeMazeManager.RestartMaze when active and the
 * matching sense flag are set. Distraction noises and thrown objects instead turn the rat toward
 * their source. Hearing works in two steps: a first noise starts WaitToHearSound, which after
 * reactionTimePause sets heardNoise for two seconds, and a further audible noise in that window
 * fails the player. Seeing the player builds awareness frame by frame in SeePlayer, restarting the
 * maze above 1 and giving up at 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Rat_Maze_AI : Rat_AI
{
    [Header("Maze Rat Variables")]
    public bool active;
    public bool canHear;
    public bool canSee;
    public bool canSmell;
    public GameObject myLight;

    /// <summary>
    /// A noise counts as heard when it lies within volume * hearingModifier units; for example,
    /// volume 5 with modifier 2 is heard up to 10 units away.
    /// </summary>
    protected override void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        if (active && canHear)
        {
            // Rat noises never count toward the silence check; RatDistraction is a different type,
            // so it passes here and can also fail the player while heardNoise is set.
            if(type != NoiseManager.NoiseType.Rat)
            {
                if (Vector3.Distance(this.transform.position, position) <= volume * hearingModifier)
                {
                    // The Count check keeps myBehaviours[0] from being read on an empty list.
                    if (heardNoise || HaveNoiseTarget() || (myBehaviours.Count > 0 && (myBehaviours[0] == AIEnum.AIBehaviours.listening || myBehaviours[0] == AIEnum.AIBehaviours.startListening)))
                    {
                        Singleton<MaizeMazeManager>.instance.RestartMaze("You failed to stay silent!");
                        // StopHearing was started by name, so it can be stopped by name here,
                        // cancelling its pending reset.
                        StopCoroutine("StopHearing");
                        heardNoise = false;
                    }
                    else
                    {
                        Debug.Log("Heard Noise");
                        // Noises made while a reaction is pending are ignored, so only one
                        // WaitToHearSound runs at a time.
                        if (!reactionPause)
                        {
                            StartCoroutine(WaitToHearSound());
                        }
                    }
                }
            }
        }

        // Unlike the block above, this one does not check canHear, so a distraction still turns an
        // inactive-hearing rat.
        if(active && type == NoiseManager.NoiseType.RatDistraction)
        {
            // rotating is set by the rotation coroutine, which keeps a second turn from starting
            // mid-turn.
            if (!rotating)
            {
                if (Vector3.Distance(this.transform.position, position) <= volume * hearingModifier)
                {
                    if (!reactionPause)
                    {
                        StartCoroutine(WaitToHearSound());
                    }
                    StartCoroutine(RotateTowards(position, 0.5f));
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        // The rat starts inactive with its light off until SetActiveStatus(true) is called.
        SetActiveStatus(false);
    }

    protected override void Update()
    {
        // Replaces the base Update body entirely with the shared sense update.
        CallBaseSenseAIUpdate();
    }

    IEnumerator WaitToHearSound()
    {
        // hearSomething is set at once, but heardNoise only after reactionTimePause, so a second
        // noise is only punished once that delay has passed.
        hearSomething = true;
        reactionPause = true;
        yield return new WaitForSeconds(reactionTimePause);
        heardNoise = true;
        // Started by name so the noise handler can stop it with StopCoroutine("StopHearing").
        StartCoroutine("StopHearing");
        reactionPause = false;
    }

    IEnumerator StopHearing()
    {
        // heardNoise stays set for two seconds, which is the window in which another audible noise
        // restarts the maze.
        yield return new WaitForSeconds(2f);
        heardNoise = false;
    }

    protected override AIEnum.AIState UpdateAIState()
    {
        // The base state is kept unless a target exists and no refugee is captured; the target's
        // type then overrides it, and other target types keep the base state.
        AIEnum.AIState returnType = base.UpdateAIState();
        if (currentTarget != null && capturedRefugee == null)
        {
            {
                if (currentTarget.myType == AITargetManager.AITargetType.Search)
                {
                    returnType = AIEnum.AIState.mazeSearch;
                }
                else if (currentTarget.myType == AITargetManager.AITargetType.Patrol)
                {
                    returnType = AIEnum.AIState.mazePatrol;
                }
                else if (currentTarget.myType == AITargetManager.AITargetType.Player)
                {
                    returnType = AIEnum.AIState.seeingPlayer;
                }
            }
        }
        return returnType;
    }

    protected override void SetBehaviours()
    {
        // The base behaviours are added first, and the maze states append theirs after them.
        base.SetBehaviours();
        switch (myState)
        {

            case AIEnum.AIState.mazeSearch:
                myBehaviours.Add(AIEnum.AIBehaviours.startLookingForTargets);
                myBehaviours.Add(AIEnum.AIBehaviours.lookForTargets);
                break;

            case AIEnum.AIState.mazePatrol:
                myBehaviours.Add(AIEnum.AIBehaviours.travelToSearchLocation);
                myBehaviours.Add(AIEnum.AIBehaviours.endSearch);
                break;
        }
    }

    protected override void LookForTargets()
    {
        // The phase advances 0.25 radians per second and wraps at 2π. One full sweep therefore
        // takes about 25 seconds. The yaw swings between initialSearchDirection minus and plus
        // searchRotationAmount; with 45 that is a 90-degree arc.
        searchTime += Time.deltaTime * 0.25f;
        searchTime %= 2 * Mathf.PI;
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, initialSearchDirection + Mathf.Sin(searchTime) * searchRotationAmount, transform.localEulerAngles.z);
    }

    public override void DetectScent(ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent)
    {
        if (active && canSmell)
        {
            if (debug)
                Debug.Log("Base_Smell_AI.DetectScent(" + type.ToString() + ", " + other.name + ", " + collisionEvent.velocity + ")");

            if (scentsToTrack.Contains(type))
            {
                // The scent target is placed at the rat's own position, not at the collision
                // point, with 2 as the second argument.
                Vector3 v = transform.position;
                AITarget newTarget = Singleton<AITargetManager>.instance.CreateNavMeshTarget(v, 2f, Singleton<ScentManager>.instance.GetScentTypeImportance(type), AITargetManager.AITargetType.Scent);
                // Sending the target through ReceiveTarget makes its Scent branch restart the
                // maze.
                ReceiveTarget(newTarget);
            }
        }
    }

    public override void UpdateScentTarget(AITarget target, ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent)
    {
        if (active)
        {
            if (canSmell)
            {
                if (debug)
                    Debug.Log("Base_Smell_AI.UpdateScent(" + target.transform.position + ", " + collisionEvent.velocity + ")");

                Vector3 v = transform.position;
                // The existing scent target is moved back to the rat's current position rather
                // than a new one being created.
                Singleton<AITargetManager>.instance.MoveNavMeshTarget(target, v, 2f);
            }
        }

    }

    public override void ReceiveTarget(AITarget newTarget)
    {
        // A null target skips all type checks and goes straight to the base class.
        if (newTarget != null)
        {
            if (newTarget.myType == AITargetManager.AITargetType.Refugee)
            {
                if (active)
                {
                    if (canSee)
                    {
                        string warningMessage = "You failed to keep refugees hidden!";
                        Singleton<MaizeMazeManager>.instance.RestartMaze(warningMessage);
                    }
                }
            } else if (newTarget.myType == AITargetManager.AITargetType.Scent)
            {
                if (active)
                {
                    if (canSmell)
                    {
                        string warningMessage = "You failed to keep your scent away from the rats!";
                        Singleton<MaizeMazeManager>.instance.RestartMaze(warningMessage);
                    }
                }
            }
            else if (newTarget.myType == AITargetManager.AITargetType.Player)
            {
                // This is logged for every Player target, including when the rat is inactive or
                // cannot see.
                Debug.LogError("I SEE THE PLAYER!!!!!!");
                if (active)
                {
                    if (canSee)
                    {
                        base.ReceiveTarget(newTarget);
                    }
                }
            }
            else
            {
                base.ReceiveTarget(newTarget);
            }
        }
        else
        {
            base.ReceiveTarget(newTarget);
        }
    }

    protected override void SeePlayer()
    {
        // currentTarget is dereferenced without a null check, so it must be set before this runs.
        if(currentTarget.myType == AITargetManager.AITargetType.Player)
        {
            sawPlayer = true;
            if (CanSeeTarget(currentTarget))
            {
                m_seePlayer = true;
                capturePosition = currentTarget.transform.position;
                float distToPlayer = Vector3.Distance(eyes.transform.position, capturePosition);
                // The curve maps distance to the seconds needed to reach full awareness. If it
                // returns 2 at the current distance, each frame adds deltaTime/2, so about two
                // seconds of unbroken sight pass 1 and restart the maze.
                float secondsToAwareness = playerAwarenessGainCurve.Evaluate(distToPlayer);
                SetPlayerAwareness(GetPlayerAwareness() + Time.deltaTime / secondsToAwareness);
                Debug.Log("Raising awareness of player", this);
                if (GetPlayerAwareness() > 1f)
                {
                    FirePlayerSeenEvent();
                    SetPlayerAwareness(0f);
                    RemoveCurrentTarget();
                    RemoveCurrentBehaviour();
                    ResetAI();

                    string warningMessage = "You Failed to stay Hidden.";
                    Singleton<MaizeMazeManager>.instance.RestartMaze(warningMessage);
                }
            }
            else
            {
                m_seePlayer = false;
                // Awareness drains at 1/MaxTimeToAwarenessLoss per second while the player is out
                // of sight.
                SetPlayerAwareness(GetPlayerAwareness() - Time.deltaTime / MaxTimeToAwarenessLoss);
                Debug.Log("Lowering awareness of player", this);
                if (GetPlayerAwareness() <= 0f)
                {
                    sawPlayer = false;
                    currentTarget.CycleCollider();
                    RemoveCurrentTarget();
                    RemoveCurrentBehaviour();
                    ResetAI();
                }
            }
        }
        else
        {
            m_seePlayer = false;
            SetPlayerAwareness(GetPlayerAwareness() - Time.deltaTime / MaxTimeToAwarenessLoss);
            Debug.Log("Lowering awareness of player, current target is not player", this);
            if (GetPlayerAwareness() <= 0f)
            {
                sawPlayer = false;
                // When the current target is not the player, it is left in place; only the
                // behaviour is removed.
                RemoveCurrentBehaviour();
                ResetAI();
            }
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if (debug) {
            Debug.Log(this.name + " collided with " + collision.gameObject.name);
        }
        // Thrown objects only distract the rat when it has no target or is merely waiting at a
        // WaitAt target.
        if(currentTarget == null || currentTarget.myType == AITargetManager.AITargetType.WaitAt)
        {
            if(collision.gameObject.GetComponentInChildren<ThrownObject>() != null)
            {
                if(active && !rotating)
                    StartCoroutine(RotateTowards(collision.transform.position, 0.5f));
            }
        }
    }

    protected IEnumerator RotateTo(float rotateTo, float time)
    {
        rotating = true;
        yield return new WaitForEndOfFrame();
        float timeToTurn = 0f;
        Vector3 localAngles = this.transform.eulerAngles;
        float startRotation = this.transform.eulerAngles.y;
        // Mathf.Lerp clamps its t value, so a timeToTurn above 1 on the last step still yields
        // rotateTo; the angle is then set exactly afterward.
        while(timeToTurn < 1f)
        {
            timeToTurn += Time.deltaTime / time;
            localAngles.y = Mathf.Lerp(startRotation, rotateTo, timeToTurn);
            this.transform.eulerAngles = localAngles;
            // Each step waits one previous-frame duration, and the time used to advance is the
            // deltaTime of that step.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        yield return new WaitForEndOfFrame();
        localAngles.y = rotateTo;
        this.transform.eulerAngles = localAngles;
        yield return new WaitForEndOfFrame();
        // Cleared only after the final frame waits, so overlapping turns stay blocked until the
        // pose has settled.
        rotating = false;
    }

    public void SetActiveStatus(bool newStatus)
    {
        // The light mirrors the active flag, and a missing light is allowed.
        active = newStatus;
        if(myLight != null)
        {
            myLight.SetActive(newStatus);
        }
    }
}
