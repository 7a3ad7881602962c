/*
 * Adds two awareness meters, sound and scent, to the base rat AI, next to the sight awareness it
 * inherits. Player sounds from PlayerMovement.playerMadeSound and scent particle hits from
 * DetectScent each raise their own meter, but only while no higher sense is active; the order is
 * sight, then sound, then scent. When a meter reaches 1, hearing creates a sound target and
 * smelling hands over to the base scent handling. Each meter holds for a delay after its last
 * rise, then Update drains it toward zero. GetPlayerAwareness reports the highest meter, and that
 * value drives the icon and capture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[SelectionBase]
public class Rat_AI_Act2 : Rat_AI
{
    [Header("Act 2 Rat Sound Detection")]
    [SerializeField] protected float m_playerSoundAwareness = 0f;

    /// <summary>
    /// Sight awareness is the inherited m_playerAwareness, exposed read-only so the three senses
    /// can be compared by name.
    /// </summary>
    public float playerSightAwareness{get {return m_playerAwareness;}}
    public float playerSoundAwareness
    {
        get
        {
            return m_playerSoundAwareness;
        }
        set
        {
            // Computed before the assignment, because the old value is lost afterwards; it is true
            // only when the meter crosses up to 1. For example, 0.8 to 1.1 rumbles, but 1.1 to 1.3
            // does not.
            bool sendEvent = m_playerSoundAwareness < 1f && value >= 1f;
            // Only a write that does not lower the meter restarts the hold, so the per-frame decay
            // in Update never postpones its own decay.
            if(value >= m_playerSoundAwareness)
            {
                playerSoundAwarenessDecayTime = Time.time + playerSoundAwarenessDecayDelay;
            }
            // While disableAwareness is set, the stored meter stays at 0 whatever is assigned.
            m_playerSoundAwareness = disableAwareness ? 0 : value;
            UpdateAwarenessIndicator();

            if(sendEvent)
            {
                SendAwarenessRumbleEvent();
            }
        }
    }

    /// <summary>
    /// Scales the deltaDist passed with each player sound into meter growth.
    /// </summary>
    public float soundAwarenessGrowthMultiplier;

    /// <summary>
    /// Seconds the sound meter holds after its last rise before Update starts draining it.
    /// </summary>
    public float playerSoundAwarenessDecayDelay;

    /// <summary>
    /// Amount per second removed by Mathf.MoveTowards once the hold has expired.
    /// </summary>
    public float playerSoundAwarenessDecayRate;

    protected float playerSoundAwarenessDecayTime;

    [Header("Act 2 Rat Scent Detection")]

    [SerializeField] protected float m_playerScentAwareness = 0f;
    public float playerScentAwareness
    {
        get
        {
            return m_playerScentAwareness;
        }
        set
        {
            bool sendEvent = m_playerScentAwareness < 1f && value >= 1f;
            if(value >= m_playerScentAwareness)
            {
                playerScentAwarenessDecayTime = Time.time + playerScentAwarenessDecayDelay;
            }
            m_playerScentAwareness = disableAwareness ? 0 : value;
            UpdateAwarenessIndicator();

            if(sendEvent)
            {
                SendAwarenessRumbleEvent();
            }
        }
    }

    /// <summary>
    /// Flat amount added to the scent meter per accepted scent hit.
    /// </summary>
    public float scentAwarenessGrowth;
    public float playerScentAwarenessDecayDelay;

    public float playerScentAwarenessDecayRate;

    protected float playerScentAwarenessDecayTime;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed here and unsubscribed in OnDisable, so a disabled rat neither reacts to
        // player sounds nor stays attached to the static event.
        PlayerMovement.playerMadeSound += PlayerMovement_playerMadeSound;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PlayerMovement.playerMadeSound -= PlayerMovement_playerMadeSound;
    }

    protected override void NoiseManager_noiseMadeAt(Vector3 position, float volume, NoiseManager.NoiseType type)
    {
        // Player noise from NoiseManager is ignored, because player sounds reach this rat through
        // playerMadeSound with their own gating.
        if(type == NoiseManager.NoiseType.Player)
            return;
        base.NoiseManager_noiseMadeAt(position, volume, type);
    }

    protected override void SaveManager_checkPointResetStarted()
    {
        // Stopping a pending capture keeps a checkpoint reset from being followed by a capture one
        // second later.
        if(capturePlayerCoroutine != null)
            StopCoroutine(capturePlayerCoroutine);
        playerSoundAwareness = 0f;
        playerScentAwareness = 0f;

        base.SaveManager_checkPointResetStarted();
    }

    void PlayerMovement_playerMadeSound(Vector3 position, float volume, float deltaDist)
    {
        // The rat hears only when it is not incapacitated or stunned, sees nothing, and is within
        // volume * hearingModifier. For example, volume 5 with modifier 2 is heard up to 10 units
        // away.
        if(!isIncapacitated() && stunTimeLeft <= 0 && Vector3.Distance(transform.position, position) <= volume * hearingModifier && playerSightAwareness <= 0)
        {
            // Sound outranks scent, so hearing the player wipes the scent meter.
            playerScentAwareness = 0;
            // Refreshes the hold even when the meter is already full and so not written below.
            playerSoundAwarenessDecayTime = Time.time + playerSoundAwarenessDecayDelay;
            // While already following a sound target, new sounds only refresh the hold.
            if(currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Sound)
            {
                if(playerSoundAwareness < 1f)
                {
                    // For example, deltaDist 0.5 with multiplier 0.4 adds 0.2 per sound, so five
                    // sounds from 0 reach 1.
                    playerSoundAwareness += deltaDist * soundAwarenessGrowthMultiplier;
                }
                else if(!HaveNoiseTarget())
                {
                    // The result decides whether the new sound target also becomes the current
                    // target below.
                    bool diverting = RemoveCurrentNoiseTargets();

                    // Create Target
                    AITarget soundTarget = Singleton<AITargetManager>.instance.CreateTarget(position, AITargetManager.AITargetType.Sound);
                    if(soundTarget != null)
                    {
                        // The target expires after noiseFollowDuration, so a full meter cannot pin
                        // the rat to one spot.
                        soundTarget.ExpireAfter(noiseFollowDuration);
                        targets.Add(soundTarget);

                        if(diverting)
                        {
                            currentTarget = soundTarget;
                        }
                    }
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
        // Decay begins only once Time.time passes the hold set on the last rise.
        if(Time.time > playerSoundAwarenessDecayTime)
        {
            if(playerSoundAwareness > 0)
            {
                // MoveTowards stops at 0 and never overshoots. Writing through the setter
                // refreshes the awareness icon each frame.
                playerSoundAwareness = Mathf.MoveTowards(playerSoundAwareness, 0f, playerSoundAwarenessDecayRate * Time.deltaTime);
            }
        }

        if(Time.time > playerScentAwarenessDecayTime)
        {
            if(playerScentAwareness > 0)
            {
                playerScentAwareness = Mathf.MoveTowards(playerScentAwareness, 0f, playerScentAwarenessDecayRate * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Smelling here only waits for smellingEndTime, then clears the animator flag and drops the
    /// behaviour.
    /// </summary>
    protected override void SmellScent()
    {
        if(smellingEndTime < Time.time)
        {
            myAnimator.SetBool(animatorSmellingBoolName, false);
            RemoveCurrentBehaviour();
        }
    }

    protected override void SeePlayer()
    {
        base.SeePlayer();
        // Sight overrides the weaker senses, so their meters are cleared once the base sight
        // handling has run.
        playerSoundAwareness = 0f;
        playerScentAwareness = 0f;

        if(GetPlayerAwareness() >= 1f)
        {
            // Restarting rather than stacking keeps at most one capture pending.
            if(capturePlayerCoroutine != null)
                StopCoroutine(capturePlayerCoroutine);
            capturePlayerCoroutine = StartCoroutine(CapturePlayerCoroutine());
        }
    }

    /// <summary>
    /// Footstep markers are ignored by this rat.
    /// </summary>
    public override void RecieveFootstepMarker(FootstepMarker newFootstepMarker)
    {
        // N/A
    }

    public override void DetectScent(ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent)
    {
        // A scent is ignored if its type is untracked, the rat is incapacitated or stunned, or
        // sight or sound awareness is above zero.
        if(!scentsToTrack.Contains(type) ||
            isIncapacitated() || stunTimeLeft > 0f || 
            playerSightAwareness > 0f || playerSoundAwareness > 0f)
            return;
        // Any accepted hit refreshes the hold, even one that adds nothing below.
        playerScentAwarenessDecayTime = Time.time + playerScentAwarenessDecayDelay;

        if(currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Scent)
        {
            if(playerScentAwareness < 1f)
            {
                playerScentAwareness += scentAwarenessGrowth;
            }
            else
            {
                // Only a full meter passes the scent on to the base handling, which is what makes
                // the rat act on it.
                base.DetectScent(type, other, collisionEvent);
            }
        }
    }

    public override float GetPlayerAwareness()
    {
        // The highest of sight, sound and scent awareness. For example, 0.2, 0.7 and 0 give 0.7.
        float mostAware = Mathf.Max(new float[3]{m_playerAwareness, playerSoundAwareness, playerScentAwareness});
        return mostAware;
    }

    /// <summary>
    /// Handle to the pending capture, or null when none is pending; SeePlayer and the checkpoint
    /// reset both stop it.
    /// </summary>
    Coroutine capturePlayerCoroutine = null;

    IEnumerator CapturePlayerCoroutine()
    {
        // Gives the player one second before capture; stopping the coroutine in that window
        // cancels it.
        yield return new WaitForSeconds(1f);
        playerSoundAwareness = 0f;
        playerScentAwareness = 0f;
        // Cleared before capturing, so later stop checks see no pending coroutine.
        capturePlayerCoroutine = null;
        this.CapturePlayer();
    }
    /// <summary>
    /// Full awareness shows Alert with the overall value. Partial awareness shows the first
    /// non-zero meter in the order sight, sound, smell. At zero, the icon is returned to
    /// WorldspaceIconManager.
    /// </summary>
    public override void UpdateAwarenessIndicator()
    {
        if(debug) Debug.Log("Rat_AI.UpdateAwarenessIndicator()\nSee Player: " + m_seePlayer + "\nHear Something: " + hearSomething + "\nSmell Something: " + smellSomething + "\nFollowing Trail: " + followingTrail, this);
    
        UpdateMusicTriggers();

        // The icon work is skipped until WorldspaceIconManager has been initialised.
        if(useAwarenessIcon && Singleton<WorldspaceIconManager>.instance_Initialised)
        {
            if(GetPlayerAwareness() >= 1f)
            {
                if(myAwarenessIcon == null)
                {
                    myAwarenessIcon = Singleton<WorldspaceIconManager>.instance.GetRatAwarenessIcon(transform);
                }
                if(myAwarenessIcon != null)
                {
                    myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Alert, GetPlayerAwareness());
                }
            }
            else if(GetPlayerAwareness() > 0f)
            {
                if(myAwarenessIcon == null)
                {
                    myAwarenessIcon = Singleton<WorldspaceIconManager>.instance.GetRatAwarenessIcon(transform);
                }
                if(myAwarenessIcon != null)
                {
                    // sight
                    if(playerSightAwareness > 0f)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Sight, playerSightAwareness);
                    }
                    // sound
                    else if(playerSoundAwareness > 0f)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Sound, playerSoundAwareness);
                    }
                    // smell
                    else if(playerScentAwareness > 0f)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Smell, playerScentAwareness);
                    }
                    // all
                    else
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Lost, GetPlayerAwareness());
                    }
                }
            }
            else
            {
                if(myAwarenessIcon != null)
                {
                    myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.None, GetPlayerAwareness());
                    Singleton<WorldspaceIconManager>.instance.ReturnRatAwarenessIcon(transform);
                    // Cleared after returning the icon, so the next rise in awareness requests a
                    // fresh one.
                    myAwarenessIcon = null;
                }
            }
        }
    }
}
