/*
 * Runs a rat enemy as a state machine on top of Base_Smell_AI. On each think cycle, UpdateAIState
 * turns the current target's type, and then a set of overriding flags, into a state. SetBehaviours
 * turns that state into a queue of behaviours. ChooseBehaviour and Act run the head of that queue
 * every frame, and each behaviour removes itself when it finishes. Player awareness is a float
 * that rises while the player is visible and falls otherwise; reaching 1 switches the rat to
 * capturing. Update also starts coroutines for crossing off-mesh links, counts down stun immunity
 * and emits footstep noise, while animation events move loot from containers to the bag and from
 * the bag to the stash.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using FenlevanStudios;

/// <summary>
/// SelectionBase makes a click in the Unity scene view select this object rather than one of its
/// child meshes or colliders.
/// </summary>
[SelectionBase]
public class Rat_AI : Base_Smell_AI {

    /// <summary>
    /// Values start at 1 because the rank is used as a multiplier in standing, and because
    /// aggravated rats pick fight partners by comparing ranks with &lt;=.
    /// </summary>
    public enum RatRank {
        Lowest = 1,
        Low = 2,
        Middle = 3,
        High = 4
    }

    [Header("Rat External References")]
    public Collider myCollider;
    /// <summary>
    /// Jump and Climb unfreeze this body and make myCollider a trigger while root motion carries
    /// the rat over a link, then restore both. Timeline control switches it to kinematic.
    /// </summary>
    public Rigidbody myRigidbody;

    //Interaction stuff
        [Header("Rat Interaction")]
        public RatRank myRank;
        /// <summary>
        /// Combined with rank in standing. For example, rank High (4) with reputation 2.5 gives a
        /// standing of 10.
        /// </summary>
        public float reputation = 0f;
        /// <summary>
        /// While true, UpdateAIState sends the rat to fight the first nearby rat whose rank is
        /// equal to or lower than its own. FightEnds clears it when the rat wins.
        /// </summary>
        public bool aggrivated = false;
        public int strength = 0;

        /// <summary>
        /// Tuning values for fight outcomes. The reputation and aggravation fields are not read by
        /// the fight handling in this class.
        /// </summary>
        public float reputationGainOnVictory;
        public float reputationLossOnDefeat;
        public float aggrivationGainOnDefeat;

        /// <summary>
        /// nearbyRats is iterated in UpdateAIState and extended in RatSeen without a null check, so
        /// it must hold a list before either runs. Unity serialization supplies an empty list for
        /// public List fields.
        /// </summary>
        public List<Rat_AI> ratFightVictories = null;
        public List<Rat_AI> ratFightDefeats = null;
        public List<Rat_AI> nearbyRats = null;

        /// <summary>
        /// Chosen in UpdateAIState when aggravated, then chased and fought by ChaseRat.
        /// </summary>
        public Rat_AI targetRat = null;
        /// <summary>
        /// Non-null while the rat takes part in a RatFight. JoinFight refuses a second fight while
        /// it is set, and AttackRat keeps waiting until FightEnds clears it.
        /// </summary>
        private RatFight currentFight = null;
        public ParticleSystem fightParticles;

        protected const string animatorFightingBoolName = "Fighting";

    //Navigation stuff
    [Header("Trails")]
    public bool ignoreTrails = false;
    /// <summary>
    /// The footprint that the current Trail target was built from. A newer footprint replaces it
    /// and moves the existing Trail target instead of adding another.
    /// </summary>
    public FootstepMarker currentFootstepMarker = null;
    /// <summary>
    /// Footprints already handled, so the same print never creates a second target. Destroyed
    /// markers show up as null entries and are pruned before each lookup.
    /// </summary>
    protected List<FootstepMarker> footstepMarkersToIgnore = null;

    /// <summary>
    /// Scent counterpart of currentFootstepMarker, with its own ignore list, used by SmellScent.
    /// </summary>
    public ScentPrint currentScentMarker = null;
    protected List<ScentPrint> scentMarkersToIgnore = null;

    //Sounds stuff 
    [Header("Hearing Noises")]
    public float listenTime = 3f;
    /// <summary>
    /// Set by WaitToHearSound after the reaction pause. While it is true, UpdateAIState picks the
    /// heardNoise state and the next noise becomes a sound target instead of another startle.
    /// </summary>
    public bool heardNoise = false;
    /// <summary>
    /// True during the WaitToHearSound pause, so further noises in that window do not start a
    /// second startle coroutine.
    /// </summary>
    public bool reactionPause = false;
    public float reactionTimePause = .5f;
    /// <summary>
    /// Absolute Time.time deadline. StartListening and SearchListening set it, and Listening ends
    /// once it passes.
    /// </summary>
    private float listenEndTime = 0f;

    //Smell stuff
        [Header("Rat Specific Smell Variables")]
        public float maxScentMarkerDetectDistance = 0f;
        /// <summary>
        /// Seconds of sniffing. StartSmelling turns this into the absolute deadline
        /// smellingEndTime, which SmellScent checks.
        /// </summary>
        public float smellingTime;
        protected float smellingEndTime = 0f;
        protected const string animatorSmellingBoolName = "Sniffing";

        //Loot stuff
        [Header("Looting")]
        public Container lootBag = null;
        /// <summary>
        /// Bag capacity. UpdateAIState forces deliverLoot once the bag holds this many items, and
        /// AnimationEvent_LootGrabbed stops looting at the same count.
        /// </summary>
        public int maxHeldItems;
        /// <summary>
        /// currentContainer is the container being looted, set by OpenContainer. stashContainer is
        /// the stash being filled, set by OpenLootStash. The looting and dropping-off behaviours
        /// wait until these are set, then the animation events move the items.
        /// </summary>
        private Container currentContainer = null;
        private Container stashContainer = null;
        public AITarget lootStash = null;
        protected const string animatorLootingBoolName = "Looting";
        protected const string animatorStashingBoolName = "Stashing";

    //Sleep stuff
        [Header("Sleeping")]
        public bool asleep = false;
        [Tooltip("Force rat to sleep even if it has things in its loot bag")]
        public bool sleepWithLoot = false;
        protected const string animatorSleepBoolName = "Asleep";

    //Player awareness stuff:
        [Header("Awareness")]
        [SerializeField]
        protected float m_playerAwareness = 0f;
        [Tooltip("Allows you to make rats unresponsive to the player for narrative purposes.")]
        public bool disableAwareness = false;
        public bool useAwarenessIcon;
        public AIAwarenessIcon myAwarenessIcon = null;
        /// <summary>
        /// Maps the distance from the eyes to the player to the number of seconds needed to go from
        /// 0 to full awareness. IncreasePlayerAwareness evaluates it every frame.
        /// </summary>
        public AnimationCurve playerAwarenessGainCurve = null;
        /// <summary>
        /// Seconds for awareness to drain from 1 to 0 while the player is out of sight, as used by
        /// DecreasePlayerAwareness.
        /// </summary>
        public float MaxTimeToAwarenessLoss = 4f;
        /// <summary>
        /// Controller rumble values passed to the rumble manager when awareness first reaches 1.
        /// </summary>
        [Range(0f,1f)]
        public float awarenessRumbleLowIntensity;
        [Range(0f,1f)]    
        public float awarenessRumbleHighIntensity = 0f;
        public float awarenessRumbleDuration = 0.1f;
        /// <summary>
        /// Awareness bands pick which of these three objects is active: A below 0.1, B below 1, C
        /// at 1 or above. See UpdateMusicTriggers.
        /// </summary>
        public GameObject musicTriggerA = null;
        public GameObject musicTriggerB = null;
        public GameObject musicTriggerC = null;

    //Capture stuff
        [Header("Capturing Characters")]
        public float captureDistance = 0f;
        /// <summary>
        /// The capture ray starts at transform.position plus this offset, reaches at most
        /// captureDistance, and only tests colliders in captureCheckLayerMask.
        /// </summary>
        public Vector3 captureCheckOffset = new Vector3(0f, 0f, 0f);
        public LayerMask captureCheckLayerMask;
        [MasterAudio.SoundGroup]
        public string capturePlayerSound;

        /// <summary>
        /// Backing fields for the four sense flags below. m_seePlayer is set directly by SeePlayer
        /// and has no event-raising wrapper.
        /// </summary>
        protected bool m_seePlayer = false;
        private bool m_sawPlayer = false;
        private bool m_hearSomething = false;
        private bool m_smellSomething = false;
        private bool m_followingTrail = false;

        /// <summary>
        /// While chasing, the navmesh destination is refreshed at most once per
        /// pathToPlayerUpdateInterval seconds. Creating pathToPlayer also zeroes the timer, so the
        /// first chase frame refreshes at once.
        /// </summary>
        private NavMeshPath pathToPlayer = null;
        private float nextPathToPlayerUpdateTime = 0f;
        private float pathToPlayerUpdateInterval = 1f;

        /// <summary>
        /// Set when the rat has reached the end of its path but cannot get a capture ray onto the
        /// player. While set, the rat stands still, faces the player and drives the Taunting
        /// animator bool.
        /// </summary>
        public bool taunting = false;
        private const string animatorTauntingBoolName = "Taunting";
        /// <summary>
        /// Refugee being carried. While it is non-null, UpdateAIState overrides every target type
        /// with deliveringPrisoner.
        /// </summary>
        protected Refugee_AI capturedRefugee = null;
        private RatPrison ratPrison = null;
        /// <summary>
        /// Set to the player's position by IncreasePlayerAwareness and to the rat's own position by
        /// CaptureRefugee. SetGuardStatus sends the rat back here when guard duty ends.
        /// </summary>
        protected Vector3 capturePosition;
        /// <summary>
        /// Set by SetGuardStatus. While true, any non-player target maps to the guardingPrison
        /// state.
        /// </summary>
        private bool guardingPrison = false;
        protected bool rotating = false;

    //Incapacitated stuff
        [Header("Incapacitating")]
        [SerializeField]
        public bool beingIncapped = false;
        /// <summary>
        /// Seconds counted down by IncapDelay before Incapacitate runs. It is left at 0 afterwards,
        /// so a later delayed incapacitation finishes on its first tick unless this is set again.
        /// </summary>
        public float incapDelayTime = 0f;
        [ShowOnly][SerializeField]
        private bool incapacitated = false;
        /// <summary>
        /// Makes sure the incapacitation dialogue starts at most once for this rat.
        /// </summary>
        private bool sentIncap = false;
        public string dialogIncapChapter;
        public string dialogIncapParagraph = "default";
    
    //Stunned stuff
        [Header("Being Stunned")]
        public Collider headCollider;
        /// <summary>
        /// stunTimeLeft counts down in Stunned. Immunity counts down in Update and starts at stun
        /// time plus stunImmunityDuration. For example, a 2 second stun with a 3 second duration
        /// leaves the rat immune for 5 seconds from the hit, which is 3 seconds after it recovers.
        /// </summary>
        public float stunImmunityDuration;
        protected float stunTimeLeft;
        protected float stunImmunityTimeLeft;
        private const string stunnedAnimParam = "Stunned";
    

    //Misc stuff
    protected List<AITarget> previousTargets = null;
    /// <summary>
    /// The running off-mesh link coroutine. Update starts a new one only while this is null, and
    /// each coroutine sets it back to null when it ends.
    /// </summary>
    private Coroutine currentMovementCoroutine = null;
    private const string scurryAnimParam = "Scurry";

    //Movement noise stuff
    [SerializeField]
    public float normalVolume = 10f;
    /// <summary>
    /// Update emits a Rat-type noise every distanceBetweenSounds units travelled. Its volume is
    /// normalVolume times the multiplier for the current speed: Slow uses sneak, Stationary uses
    /// silent, Fast and VeryFast use sprint, and Regular uses no multiplier.
    /// </summary>
    public float sneakSoundMultiplier;
    public float silentSoundMultiplier;
    public float sprintSoundMultiplier = 3f;
    [SerializeField]
    protected float distanceBetweenSounds = 2f;
    /// <summary>
    /// Distance left before the next footstep noise. It is reduced by each frame's movement and
    /// reset to distanceBetweenSounds when it reaches 0.
    /// </summary>
    protected float distanceToNextSound;
    private Vector3 lastPosition;
    private float distanceTraveled;

    [Header("MasterAudioQueues")]
    public string objectHitWakeUp;
    /// <summary>
    /// Sound group names played in 3D at the rat when a hit wakes it or stuns it.
    /// </summary>
    public string objectHitStunned;

    /// <summary>
    /// Static events shared by all rats. ratDied fires from Incapacitate. ratInterrupted fires when
    /// a noise, a hit, falling asleep or spotting the player breaks into the rat's current
    /// activity.
    /// </summary>
    public static event RatDied ratDied;
    public delegate void RatDied(Rat_AI deadRat);

    public static event RatInterrupted ratInterrupted;
    public delegate void RatInterrupted(Rat_AI deadRat);

    /// <summary>
    /// Null when the base animation script is not a RatAnimation, which is why every caller checks
    /// it first.
    /// </summary>
    protected RatAnimation myRatAnimation {
        get {
            return myAnimationScript as RatAnimation;
        }
    }

    /// <summary>
    /// Rank times reputation. For example, Middle (3) with reputation 4 gives 12. A reputation of 0
    /// gives 0 at any rank.
    /// </summary>
    public float standing {
        get {
            return (float)myRank * reputation;
        }
    }

    /// <summary>
    /// playerSeen fires through FirePlayerSeenEvent once awareness passes 1. awareOfSomething fires
    /// when the rat goes from no sense flag set to one flag set.
    /// </summary>
    public static event PlayerSeen playerSeen;
    public delegate void PlayerSeen(Rat_AI rat);

    public static event AwareOfSomething awareOfSomething;
    public delegate void AwareOfSomething(Rat_AI rat);

    /// <summary>
    /// awareOfSomething fires only when setting true while all four flags (sawPlayer,
    /// hearSomething, smellSomething, followingTrail) are false. For example, hearing a noise while
    /// following a trail raises no event, because followingTrail is already true.
    /// </summary>
    public bool sawPlayer {
        get {
            return m_sawPlayer;
        }
        set {
            if (value == true 
                && sawPlayer == false
                && hearSomething == false
                && smellSomething == false
                && followingTrail == false
                && awareOfSomething != null) 
            {
                awareOfSomething(this);
            }
            m_sawPlayer = value;
            ToggleAwarenessIndicator(m_sawPlayer);
        }
    }

    /// <summary>
    /// Same rising-edge rule as sawPlayer. Set by WaitToHearSound, StartListening and FollowSound,
    /// and cleared by Listening and by ResetAI at zero awareness.
    /// </summary>
    public bool hearSomething {
        get {
            return m_hearSomething;
        }
        set {
            if (value == true 
                && sawPlayer == false
                && hearSomething == false
                && smellSomething == false
                && followingTrail == false
                && awareOfSomething != null) 
            {
                awareOfSomething(this);
            }
            m_hearSomething = value;
            ToggleAwarenessIndicator(m_hearSomething);
        }
    }

    /// <summary>
    /// Same rising-edge rule. FollowScent sets it while travelling to a scent target and clears it
    /// on arrival.
    /// </summary>
    public bool smellSomething {
        get {
            return m_smellSomething;
        }
        set {
            if (value == true 
                && sawPlayer == false
                && hearSomething == false
                && smellSomething == false
                && followingTrail == false
                && awareOfSomething != null) 
            {
                awareOfSomething(this);
            }
            m_smellSomething = value;
            ToggleAwarenessIndicator(m_smellSomething);
        }
    }

    /// <summary>
    /// Same rising-edge rule. FollowTrail keeps it true while travelling to a Trail target.
    /// </summary>
    public bool followingTrail {
        get {
            return m_followingTrail;
        }
        set {
            if (value == true 
                && sawPlayer == false
                && hearSomething == false
                && smellSomething == false
                && followingTrail == false
                && awareOfSomething != null) 
            {
                awareOfSomething(this);
            }
            m_followingTrail = value;
            ToggleAwarenessIndicator(m_followingTrail);
        }
    }

    /// <summary>
    /// Subscriptions to static events here are matched by unsubscriptions in OnDisable, so disabled
    /// rats stop receiving container and checkpoint callbacks.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Container.playerClosed += Container_playerClosed;
        aIRace = AIEnum.AIRace.Rat;
        SaveManager.checkPointResetStarted += SaveManager_checkPointResetStarted;
    }

    /// <summary>
    /// Setting awareness to 0 on disable goes through SetPlayerAwareness, which returns the
    /// awareness icon and puts the music triggers back into the lowest band.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        Container.playerClosed -= Container_playerClosed;
        SetPlayerAwareness(0f);
        SaveManager.checkPointResetStarted -= SaveManager_checkPointResetStarted;
    }

    /// <summary>
    /// Writes the field directly, skipping SetPlayerAwareness, so a checkpoint reset neither
    /// rumbles nor updates music. The icon is first set to None and then handed back to the icon
    /// manager.
    /// </summary>
    protected virtual void SaveManager_checkPointResetStarted()
    {
        m_playerAwareness = 0f;
        if(myAwarenessIcon != null)
        {
            myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.None, GetPlayerAwareness());
            Singleton<WorldspaceIconManager>.instance.ReturnRatAwarenessIcon(this.transform);
            myAwarenessIcon = null;
        }
    }

    /// <summary>
    /// Ignores the noise while incapacitated or stunned, when it comes from a rat, or when it lies
    /// farther than volume times hearingModifier (volume 10 with modifier 0.5 is heard within 5
    /// units). Noises are also ignored while the current target is the player. A noise becomes a
    /// sound target only in the second stage, once heardNoise is set, a sound target exists, it is
    /// a distraction, or the rat is already listening or asleep. Otherwise it only startles the
    /// rat.
    /// </summary>
    protected override void NoiseManager_noiseMadeAt (Vector3 position, float volume, NoiseManager.NoiseType type)
	{
        if(incapacitated == false && stunTimeLeft <= 0f
            && type != NoiseManager.NoiseType.Rat
            && Vector3.Distance(this.transform.position, position) <= (volume * hearingModifier))
		{
            if (currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Player)
            {
                if(heardNoise 
                    || HaveNoiseTarget()
                    || type == NoiseManager.NoiseType.RatDistraction 
                    || (myBehaviours.Count > 0 && 
                        (myBehaviours[0] == AIEnum.AIBehaviours.listening
                        || myBehaviours[0] == AIEnum.AIBehaviours.startListening
                        || myBehaviours[0] == AIEnum.AIBehaviours.sleep)))
                {
                    // Consumed here, so the following UpdateAIState does not pick heardNoise again
                    // for a noise already turned into a target.
                    heardNoise = false;
                    // Sampled before the base call so the code below can tell whether this noise
                    // created the first sound target.
                    bool alreadyHadNoiseTarget = HaveNoiseTarget();
                    if(alreadyHadNoiseTarget == false)
                    {
                        base.NoiseManager_noiseMadeAt(position, volume, type);
                    }
                    else
                    {
                        MoveCurrentNoiseTarget(position, volume);
                    }
                    // Only a newly created sound target interrupts the rat. It drops its current
                    // target, rethinks at once, notifies listeners and stops any looting or
                    // stashing animation. A later noise only moves the existing sound target.
                    if(alreadyHadNoiseTarget == false && HaveNoiseTarget() == true)
                    {
                        currentTarget = null;
                        ResetAI();
                        ForceThink();
                        if(ratInterrupted != null)
                        {
                            ratInterrupted(this);
                        }
                        if (myAnimator != null)
                        {
                            myAnimator.SetBool(animatorLootingBoolName, false);
                            myAnimator.SetBool(animatorStashingBoolName, false);
                        }
                    }
                    // A noise reaching this stage always wakes a sleeping rat, including after it
                    // has been turned into a target.
                    if(asleep)
                    {
                        WakeUp();
                    }
                }
                else if(reactionPause == false)
                {
                    // First-stage reaction: startle, then wait reactionTimePause seconds before
                    // the rat treats the next noise as a target.
                    if(myRatAnimation != null)
                    {
                        myRatAnimation.Startle();
                    }
                    StartCoroutine(WaitToHearSound(position));
                }
            }
		}
	}

    /// <summary>
    /// Raises hearSomething and awareness 0.1 at once, so the icon shows Sound straight away. After
    /// the pause it sets heardNoise, which UpdateAIState turns into the heardNoise state, and the
    /// next noise within range becomes a target.
    /// </summary>
    IEnumerator WaitToHearSound(Vector3 soundPosition)
    {
        hearSomething = true;
        SetPlayerAwareness(0.1f);
        reactionPause = true;
        yield return new WaitForSeconds(reactionTimePause);
        heardNoise = true;
        reactionPause = false;
    }

    /// <summary>
    /// The container is removed from targetsToIgnore when the player closes it, so rats can pick it
    /// as a loot target again.
    /// </summary>
    private void Container_playerClosed (AITarget containerAITarget)
    {
        targetsToIgnore.RemoveAll(item => item == containerAITarget);
    }

    /// <summary>
    /// The ignore lists are created after base.Start. A rat marked incapacitated in the inspector
    /// is put through the full Incapacitate path here; the guard inside Incapacitate lets it
    /// proceed only when the flag is false.
    /// </summary>
    protected override void Start () {
        base.Start();
        footstepMarkersToIgnore = new List<FootstepMarker>();
        scentMarkersToIgnore = new List<ScentPrint>();
        heardNoise = false;
        if(incapacitated)
        {
            Incapacitate();
        }
        stunTimeLeft = 0f;
        stunImmunityTimeLeft = 0f;
    }
    
    /// <summary>
    /// Base update runs first, then off-mesh link handling, then the stun immunity countdown, then
    /// footstep noise.
    /// </summary>
    protected override void Update () {
        base.Update();
        // A link is handled only while no movement coroutine is running, so each link starts
        // exactly one coroutine. The coroutine clears currentMovementCoroutine when it ends.
        if(myNavMeshAgent.isOnOffMeshLink)
        {
            if(currentMovementCoroutine == null)
            {
                // The area comes from a legacy OffMeshLink component when one exists, otherwise
                // from a NavMeshLink that owns the agent's current navmesh. It stays -1, and
                // nothing starts, when neither is found.
                int linkType = -1;
                if(myNavMeshAgent.currentOffMeshLinkData.offMeshLink != null)
                {
                    linkType = myNavMeshAgent.currentOffMeshLinkData.offMeshLink.area;
                }
                else
                {
                    NavMeshLink navMeshLink = myNavMeshAgent.navMeshOwner as NavMeshLink;
                    if(navMeshLink != null)
                    {
                        linkType = navMeshLink.area;
                    }
                }
                // The area value chooses the traversal: 2 and 4 jump, 3 climbs, 10 warps and 14
                // uses the ladder. Any other area starts no coroutine, so this check runs again
                // next frame.
                if(linkType >= 0)
                {
                    switch(linkType)
                    {
                        case 2:
                        {
                            currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                            break;
                        }
                        case 3:
                        {
                            currentMovementCoroutine = StartCoroutine(Climb(myNavMeshAgent.currentOffMeshLinkData));
                            break;
                        }
                        case 4:
                        {
                            currentMovementCoroutine = StartCoroutine(Jump(myNavMeshAgent.currentOffMeshLinkData));
                            break;
                        }
                        case 10:
                        {
                            currentMovementCoroutine = StartCoroutine(Warp(myNavMeshAgent.currentOffMeshLinkData));
                            break;
                        }
                        case 14:
                        {
                            currentMovementCoroutine = StartCoroutine(Ladder(myNavMeshAgent.currentOffMeshLinkData));
                            break;
                        }
                    }
                }
            }
        }
        // Clamped at 0, so GetStunned's immunity check (<= 0) passes as soon as the time runs out.
        if(stunImmunityTimeLeft > 0f)
        {
            stunImmunityTimeLeft -= Time.deltaTime;
            if(stunImmunityTimeLeft < 0f)
            {
                stunImmunityTimeLeft = 0f;
            }
        }
        // Movement is measured between frames. For example, with distanceBetweenSounds 2 and 0.5
        // units moved per frame, a noise is made every 4th frame.
        if(lastPosition != this.transform.position)
		{
			distanceTraveled = Vector3.Distance(lastPosition, this.transform.position);
			lastPosition = this.transform.position;
			distanceToNextSound -= distanceTraveled; 
		}
		if(distanceToNextSound <= 0f)
		{
			distanceToNextSound = distanceBetweenSounds;
			float soundToMake = normalVolume;
			if(myNavigationSpeed == AIEnum.NavigationSpeed.Slow)
			{
				soundToMake *= sneakSoundMultiplier;
			}
			else if(myNavigationSpeed == AIEnum.NavigationSpeed.Stationary)
			{
				soundToMake *= silentSoundMultiplier;
			}
			else if(myNavigationSpeed == AIEnum.NavigationSpeed.Fast || myNavigationSpeed == AIEnum.NavigationSpeed.VeryFast)
			{
				soundToMake *= sprintSoundMultiplier;
			}
			// Emitted as NoiseType.Rat, which NoiseManager_noiseMadeAt filters out, so rats never
			// react to each other's footsteps.
			Singleton<NoiseManager>.instance.MakeNoiseAt(this.transform.position, soundToMake, NoiseManager.NoiseType.Rat);
		}
    }

    /// <summary>
    /// Runs only the base class Update. The off-mesh link handling, the stun immunity countdown and
    /// the footstep noise added by this class's Update are skipped.
    /// </summary>
    protected void CallBaseSenseAIUpdate()
    {
        base.Update();
    }
    
    /// <summary>
    /// Scurry is on when the target is marked as a scurry target, or when it is the Final target
    /// and the agent is on the navmesh and not stopped. With no target it is always off.
    /// </summary>
    protected override void UpdateAnimator(Vector3 move)
    {
        base.UpdateAnimator (move);
        bool scurry = false;
        if(currentTarget != null)
        {
            if(currentTarget.scurryTarget == true || (currentTarget.myType == AITargetManager.AITargetType.Final && myNavMeshAgent.isOnNavMesh && !myNavMeshAgent.isStopped))
            {
                scurry = true;
            }
            else
            {
                scurry = false;
            }
        }
        else
        {
            scurry = false;
        }
        if(m_Animator != null)
        {
            m_Animator.SetBool(scurryAnimParam, scurry);
        }
    }

    /// <summary>
    /// Linear scan. True if any queued target is a Sound target, whether or not it is the current
    /// one.
    /// </summary>
    protected bool HaveNoiseTarget() {
        foreach(AITarget target in targets) {
            if(target.myType == AITargetManager.AITargetType.Sound) {
                return true;
            }
        }
        return false;
    }

    public bool isIncapacitated () {
        return incapacitated;
    }

    /// <summary>
    /// Saving is aborted whenever the decided state is seeingPlayer or capturePlayer, so no save
    /// completes while the rat is detecting or capturing the player.
    /// </summary>
    protected override void DecideAIState(bool force)
    {
        base.DecideAIState(force);
        if(myState == AIEnum.AIState.seeingPlayer || myState == AIEnum.AIState.capturePlayer)
        {
            Singleton<SaveManager>.instance.AbortSave();
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones. From lowest to highest priority: the state for the
    /// target type, forced loot delivery, prison guarding, delayed incapacitation, rat fighting,
    /// heard noise, stun, incapacitation. For example, a stunned rat that has just heard a noise
    /// still ends in stunned.
    /// </summary>
    protected override AIEnum.AIState UpdateAIState () {
        AIEnum.AIState newState = base.UpdateAIState();
        
        if(currentTarget != null)
        {
            // A taunt only lasts while the current target is still the player and still visible.
            // Otherwise the flag and the animator bool are cleared.
            if(taunting == true)
            {
                if(currentTarget.myType != AITargetManager.AITargetType.Player || CanSeeTarget(currentTarget) == false)
                {
                    taunting = false;
                    if(myAnimator != null)
                    {
                        myAnimator.SetBool(animatorTauntingBoolName, false);
                    }
                }
            }
            // Carrying a refugee skips the type mapping and every override that follows inside
            // this block. Fighting, noise, stun and incapacitation below can still replace it.
            if(capturedRefugee != null)
            {
                newState = AIEnum.AIState.deliveringPrisoner;
            }
            else
            {
                switch(currentTarget.myType) {
                    case AITargetManager.AITargetType.Player:
                        {
                            // Awareness decides between watching and capturing. For example, 0.6
                            // gives seeingPlayer and 1.0 gives capturePlayer.
                            if(GetPlayerAwareness() >= 1f)
                            {
                                newState = AIEnum.AIState.capturePlayer;
                            }
                            else
                            {
                                newState = AIEnum.AIState.seeingPlayer;
                            }
                            break;
                        }
                    case AITargetManager.AITargetType.Refugee:
                        {
                            newState = AIEnum.AIState.captureRefugee;
                            break;
                        }
                    case AITargetManager.AITargetType.LootableObject:
                        {
                            newState = AIEnum.AIState.looting;
                            break;
                        }
                    case AITargetManager.AITargetType.Sound:
                        {
                            newState = AIEnum.AIState.followSound;
                            break;
                        }
                    case AITargetManager.AITargetType.Scent:
                        {
                            newState = AIEnum.AIState.smelling;
                            break;
                        }
                    case AITargetManager.AITargetType.WaitAt:
                        {
                            newState = AIEnum.AIState.waitAtTarget;
                            break;
                        }
                    case AITargetManager.AITargetType.Trail:
                        {
                            newState = AIEnum.AIState.followTrail;
                            break;
                        }
                    case AITargetManager.AITargetType.Search:
                        {
                            newState = AIEnum.AIState.search;
                            break;
                        }
                    case AITargetManager.AITargetType.Patrol:
                        {
                            newState = AIEnum.AIState.patrol;
                            break;
                        }
                    case AITargetManager.AITargetType.QuickPatrol:
                        {
                            newState = AIEnum.AIState.quickPatrol;
                            break;
                        }
                    case AITargetManager.AITargetType.TravelTo:
                        {
                            newState = AIEnum.AIState.travelToTarget;
                            break;
                        }
                    case AITargetManager.AITargetType.QuickTravelTo:
                        {
                            newState = AIEnum.AIState.quickTravelToTarget;
                            break;
                        }
                    case AITargetManager.AITargetType.SprintTravelTo:
                        {
                            newState = AIEnum.AIState.sprintTravelToTarget;
                            break;
                        }
                    case AITargetManager.AITargetType.Final:
                        {
                            // The Final target never leaves the list. If other targets are queued,
                            // the rat chooses among them. Otherwise it sleeps when it has nothing
                            // to deliver or sleepWithLoot is set, and delivers its loot first when
                            // it does.
                            if(targets.Count > 1)
                            {
                                newState = AIEnum.AIState.chooseTarget;
                            }
                            else if(lootBag == null || lootBag.IsEmpty() || sleepWithLoot)
                            {
                                newState = AIEnum.AIState.sleep;
                            }
                            else
                            {
                                newState = AIEnum.AIState.deliverLoot;
                            }
                            break;
                        }
                }

                // Forces delivery when the stash itself is the target and the bag is not empty, or
                // when the bag is full and the target is neither the player nor a refugee. For
                // example, with maxHeldItems 3 and 3 items, heading to a Search target becomes
                // deliverLoot.
                if(lootBag != null)
                {
                    if((lootBag.ItemCount() > 0 && currentTarget.myType == AITargetManager.AITargetType.LootStash)
                        || (lootBag.ItemCount() >= maxHeldItems 
                            && currentTarget.myType != AITargetManager.AITargetType.Player
                            && currentTarget.myType != AITargetManager.AITargetType.Refugee))
                    {
                        newState = AIEnum.AIState.deliverLoot;
                    }
                }
                // A guard ignores every target except the player and keeps the guardingPrison
                // state.
                if(guardingPrison 
                    && currentTarget.myType != AITargetManager.AITargetType.Player)
                {
                    newState = AIEnum.AIState.guardingPrison;
                }

                // While an incapacitation delay is pending, any target maps to delayedIncap.
                if(beingIncapped == true)
                {
                    newState = AIEnum.AIState.delayedIncap;
                }
            }
        }
        else if (taunting == true)
        {
            taunting = false;
            if(myAnimator != null)
            {
                myAnimator.SetBool(animatorTauntingBoolName, false);
            }
        }
        // The first rat in nearbyRats with a rank equal to or lower than its own becomes
        // targetRat. With no such rat, the state is left unchanged.
        if(aggrivated == true)
        {
            foreach(Rat_AI otherRat in nearbyRats) {
                if(otherRat.myRank <= myRank) {
                    targetRat = otherRat;
                    newState = AIEnum.AIState.fightingWithRats;
                    break;
                }
            }
        }
        // A heard noise overrides the target state unless the rat is engaged with the player.
        if(heardNoise == true)
        {
            if (currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Player)
            {
                newState = AIEnum.AIState.heardNoise;
            }
        }

        if(stunTimeLeft > 0f)
        {
            newState = AIEnum.AIState.stunned;
        }

        if(incapacitated == true) {
            newState = AIEnum.AIState.incapacitated;
        }

        return newState;
    }

    /// <summary>
    /// Walks the list backwards so that RemoveAt does not shift unvisited entries. Final targets
    /// and targets flagged dontDeleteOnArrival stay.
    /// </summary>
    protected override void RemoveAllTargets()
    {
	    for(int i = targets.Count - 1; i >= 0; i--)
	    {
		    if(targets[i].myType != AITargetManager.AITargetType.Final)
		    {
			    if(targets[i].dontDeleteOnArrival == false)
			    {
				    targets.RemoveAt(i);
			    }
		    }
	    }
    }
    /// <summary>
    /// Sense flags are cleared only when awareness is effectively zero, so a rat that is still
    /// partly aware keeps its icon type across resets. The loot, stash and sniff animations are
    /// always stopped.
    /// </summary>
    protected override void ResetAI () {
        base.ResetAI ();
        if(myRatAnimation != null)
        {
            myRatAnimation.Reset();
        }
        if(GetPlayerAwareness() < float.Epsilon)
        {
            m_seePlayer = false;
            sawPlayer = false;
            hearSomething = false;
            smellSomething = false;
            followingTrail = false;
            SetPlayerAwareness(0f);
        }
        if (debug == true) {
            Debug.Log("Rat_AI.ResetAI()", this);
        }
        if (myAnimator != null) {
            myAnimator.SetBool(animatorLootingBoolName, false);
            myAnimator.SetBool(animatorStashingBoolName, false);
            myAnimator.SetBool(animatorSmellingBoolName, false);
        }
        UpdateAwarenessIndicator();
    }

    /// <summary>
    /// Search and patrol rebuild the queue from scratch. Every other state appends to whatever the
    /// base call left in myBehaviours. The capturePlayer state is delegated to the virtual
    /// ProcessCapturePlayerState.
    /// </summary>
    protected override void SetBehaviours () {
        base.SetBehaviours ();
        if(debug == true) {
            Debug.Log("Rat_AI.SetBehaviours:" + myState.ToString());
        }
        switch(myState) {
            case AIEnum.AIState.search: {
                    myBehaviours.Clear();
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToSearchLocation);
                    myBehaviours.Add(AIEnum.AIBehaviours.startLookingForTargets);
                    myBehaviours.Add(AIEnum.AIBehaviours.lookForTargets);
                    myBehaviours.Add(AIEnum.AIBehaviours.startSmelling);
                    myBehaviours.Add(AIEnum.AIBehaviours.smellScent);
                    myBehaviours.Add(AIEnum.AIBehaviours.searchListening);
                    myBehaviours.Add(AIEnum.AIBehaviours.listening);
                    myBehaviours.Add(AIEnum.AIBehaviours.endSearch);
                    break;
                }
            case AIEnum.AIState.patrol: {
                myBehaviours.Clear();
                myBehaviours.Add(AIEnum.AIBehaviours.travelToSearchLocation);
                myBehaviours.Add(AIEnum.AIBehaviours.startLookingForTargets);
                myBehaviours.Add(AIEnum.AIBehaviours.lookForTargets);
                myBehaviours.Add(AIEnum.AIBehaviours.startSmelling);
                myBehaviours.Add(AIEnum.AIBehaviours.smellScent);
                myBehaviours.Add(AIEnum.AIBehaviours.searchListening);
                myBehaviours.Add(AIEnum.AIBehaviours.listening);
                myBehaviours.Add(AIEnum.AIBehaviours.endSearch);
                break;
            }
            // Quick patrol and all three travel states share the sequence set target, travel, then
            // remove the target through choosePatrolWaypoint. The sprint variant only swaps in the
            // sprint travel behaviour.
            case AIEnum.AIState.quickPatrol: {
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            }
            case AIEnum.AIState.travelToTarget: {
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            }
            case AIEnum.AIState.quickTravelToTarget: {
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            }
            case AIEnum.AIState.sprintTravelToTarget: {
                myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.sprintTravelToTarget);
                myBehaviours.Add(AIEnum.AIBehaviours.choosePatrolWaypoint);
                break;
            }
            case AIEnum.AIState.sleep: {
                    myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                    myBehaviours.Add(AIEnum.AIBehaviours.sleep);
                    break;
                }
            case AIEnum.AIState.followSound: {
                    myBehaviours.Add(AIEnum.AIBehaviours.followSound);
                    myBehaviours.Add(AIEnum.AIBehaviours.startListening);
                    myBehaviours.Add(AIEnum.AIBehaviours.listening);
                    break;
                }
            case AIEnum.AIState.smelling: {
                    myBehaviours.Add(AIEnum.AIBehaviours.startSmelling);
                    myBehaviours.Add(AIEnum.AIBehaviours.smellScent);
                    myBehaviours.Add(AIEnum.AIBehaviours.followScent);
                    break;
                }
            case AIEnum.AIState.followTrail: {
                    myBehaviours.Add(AIEnum.AIBehaviours.followTrail);
                    myBehaviours.Add(AIEnum.AIBehaviours.startLookingForTargets);
                    myBehaviours.Add(AIEnum.AIBehaviours.lookForTargets);
                    myBehaviours.Add(AIEnum.AIBehaviours.startSmelling);
                    myBehaviours.Add(AIEnum.AIBehaviours.smellScent);
                    myBehaviours.Add(AIEnum.AIBehaviours.endSearch);
                    break;
                }
            case AIEnum.AIState.looting: {
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToContainer);
                    myBehaviours.Add(AIEnum.AIBehaviours.openContainer);
                    myBehaviours.Add(AIEnum.AIBehaviours.lootContainer);
                    break;
                }
            case AIEnum.AIState.deliverLoot: {
                    myBehaviours.Add(AIEnum.AIBehaviours.setTravelToLootStash);
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToContainer);
                    myBehaviours.Add(AIEnum.AIBehaviours.openLootStash);
                    myBehaviours.Add(AIEnum.AIBehaviours.dropOffLoot);
                    break;
                }
            case AIEnum.AIState.fightingWithRats: {
                    myBehaviours.Add(AIEnum.AIBehaviours.chaseRat);
                    myBehaviours.Add(AIEnum.AIBehaviours.attackRat);
                    break;
                }
            case AIEnum.AIState.seeingPlayer: {
                    myBehaviours.Add(AIEnum.AIBehaviours.seePlayer);
                    break;
                }
            case AIEnum.AIState.capturePlayer: {
                    ProcessCapturePlayerState();
                    break;
                }
            case AIEnum.AIState.captureRefugee: {
                    myBehaviours.Add(AIEnum.AIBehaviours.chaseRefugee);
                    myBehaviours.Add(AIEnum.AIBehaviours.captureRefugee);
                    break;
                }
            case AIEnum.AIState.trapped: {
                    myBehaviours.Add(AIEnum.AIBehaviours.escape);
                    break;
                }
            case AIEnum.AIState.deliveringPrisoner: {
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToPrison);
                    myBehaviours.Add(AIEnum.AIBehaviours.deliverPrisoner);
                    break;
                }
            case AIEnum.AIState.guardingPrison: {
                    myBehaviours.Add(AIEnum.AIBehaviours.guardPrison);
                    break;
                }
            case AIEnum.AIState.heardNoise: {
                    myBehaviours.Add(AIEnum.AIBehaviours.startListening);
                    myBehaviours.Add(AIEnum.AIBehaviours.listening);
                    break;
                }
            case AIEnum.AIState.waitAtTarget: {
                    myBehaviours.Add(AIEnum.AIBehaviours.setTravelTarget);
                    myBehaviours.Add(AIEnum.AIBehaviours.travelToTarget);
                    myBehaviours.Add(AIEnum.AIBehaviours.delay);
                    break;
                }
            case AIEnum.AIState.stunned: {
                    myBehaviours.Add(AIEnum.AIBehaviours.startStun);
                    myBehaviours.Add(AIEnum.AIBehaviours.stunned);
                    myBehaviours.Add(AIEnum.AIBehaviours.endStun);
                    break;
                }
            case AIEnum.AIState.delayedIncap: {
                    myBehaviours.Add(AIEnum.AIBehaviours.startIncapDelay);
                    myBehaviours.Add(AIEnum.AIBehaviours.incapDelay);
                    break;
                }
        }
    }

    /// <summary>
    /// Hook for the capturePlayer state: chase first, then capture. Subclasses can override it to
    /// queue different behaviours.
    /// </summary>
    protected virtual void ProcessCapturePlayerState()
    {
        myBehaviours.Add(AIEnum.AIBehaviours.chasePlayer);
        myBehaviours.Add(AIEnum.AIBehaviours.capturePlayer);
    }

    /// <summary>
    /// True if a Player target is anywhere in the list. It does not check line of sight.
    /// </summary>
    protected bool SeenPlayer () {
        bool retVal = false;
        foreach (AITarget target in targets) {
            if (target != null && target.myType == AITargetManager.AITargetType.Player)
            {
                retVal = true;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Each frame the queue head is reported through SetAIStatus and then run. An empty queue while
    /// a Player target is held forces a reset and an immediate rethink, so the rat never idles with
    /// the player in its list.
    /// </summary>
    protected override void ChooseBehaviour()
    {
	    if(myBehaviours.Count > 0)
	    {
            if(SeenPlayer() == true
                && myBehaviours[0] == AIEnum.AIBehaviours.seePlayer
                && myBehaviours[0] == AIEnum.AIBehaviours.chasePlayer
                && myBehaviours[0] == AIEnum.AIBehaviours.capturePlayer)
            {
                ResetAI();
                ForceThink();
            }
		    SetAIStatus(myBehaviours[0]);
		    Act(myBehaviours[0]);
	    }
        else if(SeenPlayer() == true)
        {
            ResetAI();
            ForceThink();
        }
    }

    /// <summary>
    /// Every behaviour sets its speed before running. ChangeSpeed can still force VeryFast for
    /// scurry targets. Behaviours not listed here fall through to the base class.
    /// </summary>
    protected override void Act (AIEnum.AIBehaviours behaviour) {
	    switch(behaviour)
	    {
		    case AIEnum.AIBehaviours.startListening:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Slow);
				    StartListening();
				    break;
			    }
		    case AIEnum.AIBehaviours.listening:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Slow);
				    Listening();
				    break;
			    }
		    case AIEnum.AIBehaviours.followSound:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Regular);
				    FollowSound();
				    break;
			    }
		    case AIEnum.AIBehaviours.searchListening:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Slow);
				    SearchListening();
				    break;
			    }
            case AIEnum.AIBehaviours.startSmelling:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    StartSmelling();
				    break;
			    }
		    case AIEnum.AIBehaviours.smellScent:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    SmellScent();
				    break;
			    }
		    case AIEnum.AIBehaviours.followScent:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Slow);
				    FollowScent();
				    break;
			    }
		    case AIEnum.AIBehaviours.followTrail:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Fast);
				    FollowTrail();
				    break;
			    }
		    case AIEnum.AIBehaviours.seePlayer:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    SeePlayer();
				    break;
			    }
            case AIEnum.AIBehaviours.sprintTravelToTarget:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
				    TravelToTarget();
				    break;
			    }
		    case AIEnum.AIBehaviours.chasePlayer:
			    {
				    // A taunting rat holds still while the chase behaviour keeps checking distance
				    // and visibility.
				    ChangeSpeed(taunting ? AIEnum.NavigationSpeed.Stationary : AIEnum.NavigationSpeed.VeryFast);
				    ChasePlayer();
				    break;
			    }
		    case AIEnum.AIBehaviours.capturePlayer:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    CapturePlayer();
				    break;
			    }
            case AIEnum.AIBehaviours.chaseRefugee: {
                    ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
                    ChaseRefugee();
                    break;
                }
            case AIEnum.AIBehaviours.captureRefugee: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    CaptureRefugee();
                    break;
                }
		    case AIEnum.AIBehaviours.travelToContainer:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Regular);
				    TravelToContainer();
				    break;
			    }
		    case AIEnum.AIBehaviours.openContainer:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    OpenContainer();
				    break;
			    }
		    case AIEnum.AIBehaviours.lootContainer:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    LootContainer();
				    break;
			    }
		    case AIEnum.AIBehaviours.setTravelToLootStash:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Regular);
				    SetTravelToLootStash();
				    break;
			    }
		    case AIEnum.AIBehaviours.openLootStash:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    OpenLootStash();
				    break;
			    }
		    case AIEnum.AIBehaviours.dropOffLoot:
			    {
				    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
				    DropOffLoot();
				    break;
			    }
            case AIEnum.AIBehaviours.sleep: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    Sleep();
                    break;
                }
            case AIEnum.AIBehaviours.delay: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    DelayTillNewTargetExists();
                    break;
                }
            case AIEnum.AIBehaviours.chaseRat: {
                    ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
                    ChaseRat();
                    break;
                }
            case AIEnum.AIBehaviours.attackRat: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    AttackRat();
                    break;
                }
            case AIEnum.AIBehaviours.escape: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    Escape();
                    break;
                }
            case AIEnum.AIBehaviours.travelToPrison: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                    TravelToPrison();
                    break;
                }
            case AIEnum.AIBehaviours.deliverPrisoner: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    DeliverPrisoner();
                    break;
                }
            case AIEnum.AIBehaviours.guardPrison: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Regular);
                    GuardPrison();
                    break;
                }
            case AIEnum.AIBehaviours.choosePatrolWaypoint: {
                    ChooseNextWaypoint();
                    break;
                }
            case AIEnum.AIBehaviours.startStun: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    StartStun();
                    break;
                }
            case AIEnum.AIBehaviours.stunned: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    Stunned();
                    break;
                }
            case AIEnum.AIBehaviours.endStun: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    EndStun();
                    break;
                }
            case AIEnum.AIBehaviours.startIncapDelay: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    StartIncapDelay();
                    break;
                }
            case AIEnum.AIBehaviours.incapDelay: {
                    ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
                    IncapDelay();
                    break;
                }
            default: {
                    base.Act(behaviour);
                    break;
	        }
	    }
    }

    /// <summary>
    /// Clears all targets and stops the agent by setting its destination to its own position, then
    /// moves straight on to the countdown.
    /// </summary>
    protected virtual void StartIncapDelay()
    {
        RemoveCurrentTarget(false);
        RemoveAllTargets(true, true);
        myNavMeshAgent.SetDestination(this.transform.position);
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Counts down by frame time, and Incapacitate runs on the first tick after it reaches 0. For
    /// example, 1.5 seconds at 60 fps takes 90 frames.
    /// </summary>
    protected virtual void IncapDelay()
    {
        if(incapDelayTime > 0f)
        {
            incapDelayTime -= Time.deltaTime;
        }
        else
        {
            incapDelayTime = 0f;
            beingIncapped = false;
            Incapacitate();
        }
    }

    /// <summary>
    /// Picking anything other than the Final target wakes a sleeping rat.
    /// </summary>
    protected override void ChooseTarget () {
        base.ChooseTarget();
        if(asleep && currentTarget != null && currentTarget.myType != AITargetManager.AITargetType.Final)
        {
            WakeUp();
        }
    }
    protected override bool TravelToTarget () {
        return base.TravelToTarget();
    }

    /// <summary>
    /// A sound target is dropped on arrival so the rat listens in place for listenTime seconds.
    /// Listening checks the deadline every frame.
    /// </summary>
    protected void StartListening() {
        Debug.Log("<color=green>" + this.gameObject.name + ", Start listening please!</color>", this);
        hearSomething = true;
        if(myRatAnimation != null)
        {
            myRatAnimation.StartListening();
        }
        if(currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Sound) {
            RemoveCurrentTarget(false);
        }
        listenEndTime = Time.time + listenTime;
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Once the deadline passes, both hearing flags are cleared. If nothing else is queued, the AI
    /// resets and a new state is decided.
    /// </summary>
    protected void Listening() {
        if(listenEndTime < Time.time) {
            hearSomething = false;
            heardNoise = false;
            if(myRatAnimation != null)
            {
                myRatAnimation.StopListening();
            }
            RemoveCurrentBehaviour();
            if(myBehaviours.Count <= 0) {
                ResetAI();
            }
        }
    }

    /// <summary>
    /// With no target, or on arrival, the rat keeps hearSomething set and moves on to listening.
    /// </summary>
    protected void FollowSound() {
	    if(currentTarget != null)
	    {
		    if(TravelToTarget(false))
		    {
                hearSomething = true;
			    RemoveCurrentBehaviour();
		    }
	    } else {
            hearSomething = true;
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Sets the listening deadline without the listening animation or hearSomething. Used inside
    /// the search and patrol sequences.
    /// </summary>
    protected void SearchListening() {
        if(currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Sound) {
            RemoveCurrentTarget(false);
        }
        listenEndTime = Time.time + listenTime;
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Starts the sniff animation and sets the deadline that SmellScent waits for.
    /// </summary>
    protected void StartSmelling() {
        smellingEndTime = Time.time + smellingTime;
        myAnimator.SetBool (animatorSmellingBoolName, true);
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// After sniffing, the newest scent marker within maxScentMarkerDetectDistance is taken. A
    /// marker not seen before either creates a Trail target or moves the existing one. A marker
    /// already handled is ignored.
    /// </summary>
    protected virtual void SmellScent() {
        if(smellingEndTime < Time.time) {
            myAnimator.SetBool (animatorSmellingBoolName, false);
            RemoveCurrentBehaviour();
            ScentPrint newScentMarker = myAIVision.GetNewestScentMarker(maxScentMarkerDetectDistance);
            if(newScentMarker != null) {
                // Pruning destroyed markers keeps Contains reliable and stops the list from
                // holding dead references.
                scentMarkersToIgnore.RemoveAll(item => item == null);
                if(scentMarkersToIgnore.Contains(newScentMarker)) {
                    return;
                }
                scentMarkersToIgnore.Add(newScentMarker);
                if(currentScentMarker == null) {
                    currentScentMarker = newScentMarker;
                    // The target is placed beyond the marker along the line from the rat, by 1.5
                    // times targetReachedDistance. For example, with the rat at the origin, a
                    // marker at (4,0,0) and reach 1, the target lands at (5.5,0,0).
                    targets.Add(Singleton<AITargetManager>.instance.CreateTarget(newScentMarker.transform.position + (newScentMarker.transform.position - this.transform.position).normalized * (targetReachedDistance * 1.5f), AITargetManager.AITargetType.Trail));
                    currentTarget = null;
                    ForceThink();
                } else {
                    // A smaller aliveTime means a fresher marker. Only then is the first Trail
                    // target moved to the new marker, using the same overshoot.
                    if(currentScentMarker.aliveTime > newScentMarker.aliveTime) {
                        currentScentMarker = newScentMarker;
                        foreach(AITarget target in targets) {
                            if(target.myType == AITargetManager.AITargetType.Trail) {
                                target.transform.position = newScentMarker.transform.position + (newScentMarker.transform.position - this.transform.position).normalized * (targetReachedDistance * 1.5f);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// On arrival, smell awareness and the target are cleared. While travelling, awareness is held
    /// at 0.3.
    /// </summary>
    protected void FollowScent() {
	    if(TravelToTarget(false))
	    {
            smellSomething = false;
            SetPlayerAwareness(0f);
            RemoveCurrentTarget();
	    }
        else
        {
            SetPlayerAwareness(0.3f);
            if(smellSomething == false)
            {
                smellSomething = true;
            }
        }
    }
    
    /// <summary>
    /// Arrival clears both marker references, so the next footprint or scent starts a new trail.
    /// Losing the Trail target ends the behaviour in the same way.
    /// </summary>
    protected void FollowTrail() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.FollowTrail()", this);
        }
	    if(currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Trail)
	    {
	    	if(TravelToTarget(false))
	    	{
                currentFootstepMarker = null;
                currentScentMarker = null;
	    		RemoveCurrentBehaviour();
	    		RemoveCurrentTarget(false);
                SetPlayerAwareness(0f);
                followingTrail = false;
	    	}
            else
            {
                SetPlayerAwareness(0.3f);
                followingTrail = true;
            }
	    }
	    else
	    {
            SetPlayerAwareness(0f);
            followingTrail = false;
	    	RemoveCurrentBehaviour();
            currentFootstepMarker = null;
            currentScentMarker = null;
	    }
        UpdateAwarenessIndicator();
    }

    /// <summary>
    /// The Final target is never removed. Null is still passed to the base class.
    /// </summary>
    protected override void RemoveTarget (AITarget targetToRemove, bool resetAI) {
	    if(targetToRemove == null || targetToRemove.myType != AITargetManager.AITargetType.Final)
	    {
		    base.RemoveTarget(targetToRemove, resetAI);
	    }
    }

    /// <summary>
    /// Expects a current target. While it is the visible player, awareness grows, and once it
    /// passes 1 the rat fires the interrupt and player-seen events and resets, so UpdateAIState
    /// moves to capturePlayer. When the player is not visible, awareness decays, and at 0 the
    /// target is dropped.
    /// </summary>
    protected virtual void SeePlayer() {
        if(currentTarget.myType == AITargetManager.AITargetType.Player)
        {
            sawPlayer = true;
            if(CanSeeTarget(currentTarget))
            {
                m_seePlayer = true;
                if(IncreasePlayerAwareness() == true)
                {
                    Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Seeing_Red, true);
                    if (ratInterrupted != null)
                    {
                        ratInterrupted(this);
                    }
                    FirePlayerSeenEvent();
                    nextPathToPlayerUpdateTime = 0f;
                    RemoveCurrentBehaviour();
                    ResetAI();
                }
            }
            else
            {
                m_seePlayer = false;
                if(DecreasePlayerAwareness() == true)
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
            if(DecreasePlayerAwareness() == true)
            {
                sawPlayer = false;
                RemoveCurrentBehaviour();
                ResetAI();
            }
        }
    }

    /// <summary>
    /// Follows the player with a throttled destination. At the path's end the rat either lets the
    /// capture behaviour run or starts taunting. Visibility then drives awareness up or down, and
    /// at zero awareness the target is dropped.
    /// </summary>
    protected void ChasePlayer() {
        if(currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Player)
        {
            if(pathToPlayer == null) 
            {
                pathToPlayer = new NavMeshPath();
                nextPathToPlayerUpdateTime = 0f;
            }

            // Refreshes the destination at most once per pathToPlayerUpdateInterval (1 s), so
            // pathfinding is not recomputed every frame.
            if (Time.time >= nextPathToPlayerUpdateTime)
            {
                myNavMeshAgent.SetDestination(currentTarget.transform.position);
                nextPathToPlayerUpdateTime = Time.time + pathToPlayerUpdateInterval;
            }

            // The end is reached when the path has no corners, or when the rat is within 1 unit of
            // the last corner (squared distance below 1).
            if(myNavMeshAgent.path.corners.Length == 0 
                || (transform.position - myNavMeshAgent.path.corners[myNavMeshAgent.path.corners.Length - 1]).sqrMagnitude < 1f)
            {
                Debug.Log("Reached the end of the nav mesh agent path.");
                // A clear capture ray removes the chase behaviour, so capturePlayer runs next. A
                // rat that was taunting instead clears the taunt and resets.
                if(CanCaptureTarget(currentTarget) == true)
                {
                    RemoveCurrentBehaviour();
                    if(taunting == true)
                    {
                        taunting = false;
                        if(myAnimator != null)
                        {
                            myAnimator.SetBool(animatorTauntingBoolName, false);
                        }
                        RemoveCurrentBehaviour();
                        ResetAI();
                    }
                }
                else
                {
                    // Taunting starts once. The rat stops, the queue is cleared and the AI resets,
                    // so the state is rebuilt with taunting set.
                    if(taunting == false)
                    {
                        taunting = true;
                        SetNavMeshAgentDestination(this.transform.position);
                        if(myAnimator != null)
                        {
                            myAnimator.SetBool(animatorTauntingBoolName, true);
                        }
                        ClearBehaviours();
                        ResetAI();
                    }
                    // Turns toward the player on the horizontal plane only. The Slerp factor of 5
                    // times frame time closes most of the angle within a fraction of a second.
                    Vector3 lookDirection = currentTarget.transform.position - this.transform.position;
                    lookDirection.y = 0;
                    Quaternion newRot = Quaternion.LookRotation(lookDirection);
                    this.transform.rotation = Quaternion.Slerp(this.transform.rotation, newRot, 5f * Time.deltaTime);
                    //Taunt the player
                }
            }
            else if(taunting == true)
            {
                taunting = false;
                if(myAnimator != null)
                {
                    myAnimator.SetBool(animatorTauntingBoolName, false);
                }
                RemoveCurrentBehaviour();
                ResetAI();
            }

            // The stricter visibility check uses the second argument. Losing sight always cancels
            // the taunt, and the target is dropped only once awareness has drained to 0.
            if(CanSeeTarget(currentTarget, true) == false)
            {
                taunting = false;
                if(myAnimator != null)
                {
                    myAnimator.SetBool(animatorTauntingBoolName, false);
                }
                 
                if(DecreasePlayerAwareness() == true)
                {
                    sawPlayer = false;
                    currentTarget.CycleCollider();
                    RemoveCurrentTarget();
                    RemoveCurrentBehaviour();
                    ResetAI();
                }
            }
            else
            {
                IncreasePlayerAwareness();
            }
	    }
        else
        {
            if(taunting == true)
            {
                taunting = false;
                if(myAnimator != null)
                {
                    myAnimator.SetBool(animatorTauntingBoolName, false);
                }
            }
            RemoveCurrentBehaviour();
            ResetAI();
        }
    }

    /// <summary>
    /// Calls CapturePlayer when the capture ray reaches the player. Otherwise, or when the target
    /// is not the player, awareness is zeroed and the AI resets. A Player target is also cycled and
    /// removed on a failed ray.
    /// </summary>
    protected virtual void TryCapturePlayer() 
    {
        if(currentTarget != null && currentTarget.myType == AITargetManager.AITargetType.Player)
	    {
            float myDistance = Vector3.Distance(eyes.transform.position, currentTarget.transform.position);
            if(debug == true)
            {
                Debug.Log("Try to capture player.  Distance: " + myDistance);
            }
	    	if(CanCaptureTarget(currentTarget))
	    	{
                CapturePlayer();
	    	}
            else
            {
                SetPlayerAwareness(0f);
                sawPlayer = false;
                currentTarget.CycleCollider();
                RemoveCurrentTarget();
                ResetAI();
            }
	    }
	    else
	    {
            SetPlayerAwareness(0f);
            sawPlayer = false;
            RemoveCurrentTarget();
            ResetAI();
	    }
    }

    /// <summary>
    /// Plays the capture sound, reports a capture death to the death manager and clears awareness.
    /// </summary>
    protected virtual void CapturePlayer() 
    {
        MasterAudio.PlaySoundAndForget(capturePlayerSound);
        Singleton<DeathManager>.instance.PlayerDeath(DeathManager.PlayerDeathCause.Capture);
        SetPlayerAwareness(0f);
        sawPlayer = false;
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// The chase ends when TravelToTarget reports arrival, and the capture behaviour takes over.
    /// </summary>
    protected void ChaseRefugee() 
    {
        if(TravelToTarget(true))
        {
            RemoveCurrentBehaviour();
        }
    }

    /// <summary>
    /// Waits until a target later in the list than the current one has equal or higher importance.
    /// For example, with [A(5, current), B(3), C(5)], C ends the wait. Targets before the current
    /// one are never checked.
    /// </summary>
    protected void DelayTillNewTargetExists() {
	    if(currentTarget != null) {
		    bool foundCurrentTarget = false;
		    int myImportance = currentTarget.importance;
		    for(int i = 0; i < targets.Count; i++)
		    {
			    if(foundCurrentTarget == true) {
				    if(targets[i] != currentTarget && myImportance <= targets[i].importance) {
					    RemoveCurrentBehaviour();
					    RemoveCurrentTarget();
					    break;
				    }
			    }
			    else {
				    // The current target is marked found only when it is not the last entry, so a
				    // current target at the end of the list keeps the rat waiting.
				    if(targets[i] == currentTarget && targets.Count != i+1) {
					    foundCurrentTarget = true;
				    }
			    }
		    }
	    }
	    else {
		    RemoveCurrentBehaviour();
	    }
    }

    /// <summary>
    /// Needs a Refugee target within the capture ray. The refugee object is deactivated and told it
    /// was captured, then the target and capturedRefugee are cleared.
    /// </summary>
    protected void CaptureRefugee() {
        if(debug == true)
        {
            Debug.LogWarning("Trying to capture refugee.\nMe: " + transform.position + "\nRefugee:" + currentTarget.transform.position + "\nDistance:" + Vector3.Distance(transform.position, currentTarget.transform.position) + "\nCapture Distance:" + captureDistance);
        }
	    if(currentTarget.myType == AITargetManager.AITargetType.Refugee && CanCaptureTarget(currentTarget))
	    {
		    capturedRefugee = currentTarget.GetComponent ( typeof( Refugee_AI ) ) as Refugee_AI;
		    if(capturedRefugee != null) 
		    {
			    // This spot is where SetGuardStatus sends the rat when its guard duty ends.
			    capturePosition = this.transform.position;
			    capturedRefugee.gameObject.SetActive(false);
			    capturedRefugee.Capture();
			    RemoveCurrentTarget();
			    capturedRefugee = null;
		    }
		    else
		    {
			    ResetAI();
		    }
	    }
	    else
	    {
		    RemoveCurrentTarget();
		    ResetAI();
	    }
    }

    /// <summary>
    /// Completes on arrival, so openContainer or openLootStash runs next.
    /// </summary>
    protected void TravelToContainer() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.TravelToContainer()", this);
        }
	    if(TravelToTarget(false))
	    {
		    RemoveCurrentBehaviour();
	    }
    }

    /// <summary>
    /// Prefers the target's interactionObject when it has one, otherwise the target object itself.
    /// The looting animation then drives AnimationEvent_LootGrabbed, which does the actual item
    /// transfer.
    /// </summary>
    protected void OpenContainer() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.OpenContainer()", this);
        }
	    if(currentTarget != null) {
            // If no Container is found, the behaviour still completes and lootContainer then
            // resets the AI because currentContainer stays null.
            Container container = ((currentTarget.interactionObject != null ? currentTarget.interactionObject : currentTarget.gameObject).GetComponent ( typeof( Container ) ) as Container);
            if(container != null)
            {
                currentContainer = container;
                currentContainer.Open();
                if (myAnimator != null) {
                    myAnimator.SetBool(animatorLootingBoolName, true);
                }
            }
            RemoveCurrentBehaviour();
        } else {
            ResetAI();
        }
    }

    /// <summary>
    /// Only waits. Progress comes from AnimationEvent_LootGrabbed, and the AI resets at once if no
    /// container was opened.
    /// </summary>
    protected void LootContainer() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.LootContainer()", this);
        }
        if(currentContainer == null) {
            ResetAI();
	    }
    }

    /// <summary>
    /// The stash is added at most once, then target selection runs again so that it can become the
    /// current target.
    /// </summary>
    protected void SetTravelToLootStash() {
        if(!targets.Contains(lootStash)) {
            targets.Add(lootStash);
        }
        ChooseTarget();
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Same lookup as OpenContainer, except that it opens the stash and plays the stashing
    /// animation that drives AnimationEvent_LootStashed.
    /// </summary>
    protected void OpenLootStash() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.OpenContainer()", this);
        }
	    if(currentTarget != null) {
            Container container = ((currentTarget.interactionObject != null ? currentTarget.interactionObject : currentTarget.gameObject).GetComponent ( typeof( Container ) ) as Container);
            if(container != null)
            {
                stashContainer = container;
                stashContainer.Open();
                if (myAnimator != null) {
                    myAnimator.SetBool(animatorStashingBoolName, true);
                }
            }
            RemoveCurrentBehaviour();
        } else {
            ResetAI();
        }
    }

    /// <summary>
    /// Waits while AnimationEvent_LootStashed empties the bag. If no stash was opened, the target
    /// is dropped and the AI resets.
    /// </summary>
    protected void DropOffLoot() {
        if(stashContainer == null) {
            RemoveCurrentTarget();
            ResetAI();
        }
    }

    /// <summary>
    /// Falls asleep only when an animator exists. It stops in place and turns off the vision
    /// colliders, so nothing is seen until WakeUp.
    /// </summary>
    protected void Sleep() {
        if(asleep == false)
        {
            if(myAnimator != null)
            {
                asleep = true;
                if(ratInterrupted != null)
                {
                    ratInterrupted(this);
                }
                myAnimator.SetBool(animatorSleepBoolName, true);
                SetNavMeshAgentDestination(this.transform.position);
                if(myAIVision != null)
                {
                    myAIVision.SetCollidersActiveStatus(false);
                }
            }
        }
    }

    /// <summary>
    /// waitForAnimationToMove is set only if the sleep bool was on, so a rat that was really asleep
    /// stays put until its wake-up animation lets it move.
    /// </summary>
    protected void WakeUp() {
        if(myAnimator != null)
        {
            if(myAnimator.GetBool(animatorSleepBoolName))
            {
                waitForAnimationToMove = true;
            }
            myAnimator.SetBool(animatorSleepBoolName, false);
        }
        asleep = false;
        if(myAIVision != null)
        {
            myAIVision.SetCollidersActiveStatus(true);
        }
    }

    /// <summary>
    /// On reaching targetRat, the rat joins that rat's fight or creates a new RatFight object that
    /// starts one. If the target has gone or is incapacitated, the AI resets.
    /// </summary>
    protected void ChaseRat() {
        if(targetRat != null && !targetRat.incapacitated) {
            if(TravelToObject(targetRat.transform, targetReachedDistance, false)) {
                if(targetRat.currentFight != null) {
                    targetRat.currentFight.JoinFight(this);
                } else {
                    // A new GameObject named RatFight carries the component. StartFight receives
                    // this rat and the target.
                    RatFight newFight = (new GameObject("RatFight")).AddComponent(typeof(RatFight)) as RatFight;
                    newFight.StartFight(this, targetRat);
                }
                RemoveCurrentBehaviour();
            }
        } else {
            ResetAI();
        }
    }

    /// <summary>
    /// Holds the rat in place until FightEnds clears currentFight. If the fight has already ended,
    /// the fighting animation and particles are stopped and the AI resets.
    /// </summary>
    protected void AttackRat() {
        if(currentFight == null) {
            if(myAnimator != null) {
                myAnimator.SetBool(animatorFightingBoolName, false);
            }
            if(fightParticles != null) {
                if(debug == true)
                {
                    Debug.Log("Stop the fight particles!");
                }
                fightParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            ResetAI();
        }
    }

    protected void Escape() {
        return;
    }

    /// <summary>
    /// Without a prison there is nowhere to deliver, so the carried refugee is released and the AI
    /// resets.
    /// </summary>
    protected void TravelToPrison() {
	    if(ratPrison != null) {
            if(TravelToObject(ratPrison.transform, false))
            {
                RemoveCurrentBehaviour();
            }
	    } else {
            capturedRefugee = null;
            ResetAI();
        }
    }

    /// <summary>
    /// Hands the refugee to the prison and clears the reference, which ends the deliveringPrisoner
    /// override in UpdateAIState.
    /// </summary>
    protected void DeliverPrisoner() {
        if(debug == true)
        {
		    Debug.Log("Rat_AI.DeliverPrisoner()", this);
        }
	    if(ratPrison != null && capturedRefugee != null) {
		    ratPrison.DeliverPrisoner(capturedRefugee, this);
		    capturedRefugee = null;
	    }
    }

    /// <summary>
    /// Keeps the rat within targetReachedDistance of the prison. It never removes itself, so it
    /// runs until the state changes. It reads ratPrison, which SetGuardStatus sets together with
    /// guardingPrison.
    /// </summary>
    protected void GuardPrison() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.GuardPrison()", this);
        }
	    if(Vector3.Distance(ratPrison.transform.position, this.transform.position) > targetReachedDistance) {
            if(debug == true)
            {
                Debug.Log("Traveling to prison", this);
            }
		    TravelToObject(ratPrison.transform, false);
	    }
    }

    /// <summary>
    /// Dropping the reached waypoint and rethinking lets base target selection pick the next one.
    /// </summary>
    protected void ChooseNextWaypoint() {
        RemoveCurrentTarget();
        ForceThink();
    }

    /// <summary>
    /// Stops the agent and starts the stun animation. Stunned then counts down stunTimeLeft.
    /// </summary>
    protected void StartStun() {
        SetNavMeshAgentDestination(this.transform.position);
        myAnimator.SetBool(stunnedAnimParam, true);
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Completes in the frame where stunTimeLeft reaches 0, and that same 0 lets UpdateAIState
    /// leave the stunned state.
    /// </summary>
    protected void Stunned() {
        if(stunTimeLeft > 0f) {
            stunTimeLeft -= Time.deltaTime;
            if(stunTimeLeft <= 0f) {
                stunTimeLeft = 0f;
                RemoveCurrentBehaviour();
            }
        }
    }
    
    /// <summary>
    /// Clears the stun animation bool. Immunity keeps counting down in Update.
    /// </summary>
    protected void EndStun() {
        myAnimator.SetBool(stunnedAnimParam, false);
        RemoveCurrentBehaviour();
    }

    /// <summary>
    /// Targets that arrive during a rat fight are dropped. A guard receiving the player puts
    /// chooseTarget at the front of the queue so the rat reacts before continuing its guard
    /// behaviour.
    /// </summary>
    public override void ReceiveTarget(AITarget newTarget) {
        if(myState != AIEnum.AIState.fightingWithRats) {
            base.ReceiveTarget(newTarget);
            if(guardingPrison && newTarget != null && newTarget.myType == AITargetManager.AITargetType.Player) {
                myBehaviours.Insert(0, AIEnum.AIBehaviours.chooseTarget);
            }
        }
    }

    /// <summary>
    /// Works like the scent path in SmellScent. A new footprint creates a Trail target 1.5 times
    /// targetReachedDistance beyond it, and a fresher one moves that target. Each accepted print is
    /// reported to the trail sound manager when it exists.
    /// </summary>
    public virtual void RecieveFootstepMarker(FootstepMarker newFootstepMarker) {
        if(ignoreTrails) {
            return;
        }
        if(footstepMarkersToIgnore == null) {
            footstepMarkersToIgnore = new List<FootstepMarker>();
        }
        // Destroyed markers are pruned before the duplicate check, so a dead reference never
        // blocks or hides a live one.
        footstepMarkersToIgnore.RemoveAll(item => item == null);
        if(footstepMarkersToIgnore.Contains(newFootstepMarker)) {
            return;
        }
        footstepMarkersToIgnore.Add(newFootstepMarker);
        if(currentFootstepMarker == null) {
            currentFootstepMarker = newFootstepMarker;
            if(Singleton<AITrailSoundManager>.instance != null)
            {
                Singleton<AITrailSoundManager>.instance.FootprintSeen(newFootstepMarker);
            }
            targets.Add(Singleton<AITargetManager>.instance.CreateTarget(newFootstepMarker.transform.position + (newFootstepMarker.transform.position - this.transform.position).normalized * (targetReachedDistance * 1.5f), AITargetManager.AITargetType.Trail));
            currentTarget = null;
            ForceThink();
        } else {
            // A smaller aliveTime means a fresher print. Older prints are recorded as ignored but
            // do not move the target.
            if(currentFootstepMarker.aliveTime > newFootstepMarker.aliveTime) {
                currentFootstepMarker = newFootstepMarker;
                if(Singleton<AITrailSoundManager>.instance != null)
                {
                    Singleton<AITrailSoundManager>.instance.FootprintSeen(newFootstepMarker);
                }
                foreach(AITarget target in targets) {
                    if(target.myType == AITargetManager.AITargetType.Trail) {
                        target.transform.position = newFootstepMarker.transform.position + (newFootstepMarker.transform.position - this.transform.position).normalized * (targetReachedDistance * 1.5f);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Incapacitated rats detect no scents.
    /// </summary>
    public override void DetectScent (ScentManager.ScentObjectType type, GameObject other, ParticleCollisionEvent collisionEvent) {
        if(incapacitated == false)
        {
            base.DetectScent(type, other, collisionEvent);
        }
    }

    /// <summary>
    /// Each rat is recorded once. Target choice and state are then re-evaluated at once, so an
    /// aggravated rat can switch to fighting.
    /// </summary>
    public void RatSeen(Rat_AI newRat) {
        if(nearbyRats.Contains(newRat) == false) {
            nearbyRats.Add(newRat);
        }
        ChooseTarget();
        DecideAIState();
    }

    /// <summary>
    /// Starting guard duty records the prison and begins looking around if the rat is already
    /// within reach of it. Ending guard duty resets the AI and sends the rat to wander at
    /// capturePosition.
    /// </summary>
    public void SetGuardStatus(bool guarding, Rat_AI otherRat, RatPrison prison) {
        if(debug == true)
        {
            Debug.Log("Rat_AI.SetGuardStatus(" + guarding + ", " + (otherRat == null ? "null" : otherRat.name) + ", " + (prison == null ? "null" : prison.name) + ")", this);
        }
        
        guardingPrison = guarding;
        if(guarding == true)
        {
            ratPrison = prison;
            if(Vector3.Distance(ratPrison.transform.position, this.transform.position) <= targetReachedDistance)
            {
                StartLookingForTargets();
            }
        }
        else
        {
            // The reset comes before the wander target is added, so that target survives the
            // reset.
            ResetAI();
            targets.Add(Singleton<AITargetManager>.instance.CreateTarget(capturePosition, AITargetManager.AITargetType.AIWander));
            ratPrison = null;
        }
    }

    /// <summary>
    /// Every hit fires ratInterrupted. A sleeping rat only wakes (no stun). An awake rat is stunned
    /// when stunTime is positive. An awake rat hit with stunTime 0 gets only the event.
    /// </summary>
    public void GetHit (GameObject hittingObject, float stunTime = 0f) {
        if(ratInterrupted != null)
        {
            ratInterrupted(this);
        }
        if(asleep)
        {
            if(objectHitWakeUp != null)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(objectHitWakeUp, transform);
            }
            WakeUp();
        }
        else if(stunTime > 0f)
        {
            if(objectHitStunned != null)
            {
                MasterAudio.PlaySound3DAtTransformAndForget(objectHitStunned, transform);
            }
            GetStunned(stunTime);
        }
    }

    /// <summary>
    /// Returns false if the rat is already in a fight. Otherwise it stores its targets in
    /// previousTargets for FightEnds, empties its target list and starts the fight animation and
    /// particles.
    /// </summary>
    public bool JoinFight(RatFight newFight)
    {
        if(debug == true)
        {
            Debug.Log("Rat_AI.JoinFight(" + newFight.name + ")", this);
        }
        if(currentFight == null) {
            currentFight = newFight;
            if(previousTargets == null)
            {
                previousTargets = new List<AITarget>();
            }
            foreach(AITarget target in targets) {
                previousTargets.Add(target);
            }
            // Targets are moved out, not copied, so during the fight only attackRat drives the
            // rat.
            targets.Clear();
            // The state is forced only when the rat is not already fighting and has a queue whose
            // head is not attackRat. A rat with an empty queue keeps its state and gets only the
            // animation.
            if(myState != AIEnum.AIState.fightingWithRats
                && myBehaviours.Count > 0 && myBehaviours[0] != AIEnum.AIBehaviours.attackRat)
            {
                if(asleep)
                {
                    WakeUp();
                }
                ResetAI();
                myState = AIEnum.AIState.fightingWithRats;
                myBehaviours.Add(AIEnum.AIBehaviours.attackRat);
                NewAIState();
            }

            if(myAnimator != null)
            {
                myAnimator.SetBool(animatorFightingBoolName, true);
            }
            if(fightParticles != null)
            {
                if(debug == true)
                {
                    Debug.Log("Stop the fight particles!");
                }
                fightParticles.gameObject.SetActive(true);
                fightParticles.Play(true);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// A winner stops being aggravated and gets back the targets saved in JoinFight. A loser is
    /// incapacitated. Either way the fight visuals stop, currentFight is cleared and the AI resets,
    /// which also releases any rat waiting in AttackRat.
    /// </summary>
    public void FightEnds(List<Rat_AI> participants, bool win) {
        if(debug == true)
        {
            string debugLog = "Rat_AI.FightEnds(" + (participants != null ? participants.Count + " participants" : "null") + ", " + win + ")";
            foreach(Rat_AI participant in participants)
            {
                debugLog += "\n" + participant.name;
            }
            Debug.Log(debugLog, this);
        }
        // Restoring relies on previousTargets having been created by JoinFight.
        if(win) {
            aggrivated = false;
            foreach(AITarget target in previousTargets) {
                targets.Add(target);
            }
            previousTargets.Clear();
        } else {
            Incapacitate();
        }

        if(myAnimator != null)
        {
            myAnimator.SetBool(animatorFightingBoolName, false);
        }
        if(fightParticles != null)
        {
            if(debug == true)
            {
                Debug.Log("Stop the fight particles!");
            }
            fightParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        currentFight = null;
        currentTarget = null;
        ResetAI();
    }

    /// <summary>
    /// Picks a flee point on the side away from the stink area's centre. Starting 5 units out, it
    /// tries points 5, 4, 3, 2 and 1 units from the rat and sends the first one that
    /// CreateNavMeshTarget accepts.
    /// </summary>
    public void EnterStinkArea(StinkArea stinkArea) {
        if(debug == true)
        {
            Debug.Log("Rat_AI.EnterStinkArea()");
        }
        float searchDistance = 5;
        Vector3 searchDir = (this.transform.position - stinkArea.transform.position).normalized;
        searchDir.y = 0;
        // Zeroing y after normalising can leave a near-zero vector when the rat is almost directly
        // above or below the centre. The rat then flees backwards.
        if(Vector3.Distance(searchDir, Vector3.zero) < 0.1) {
            searchDir = -this.transform.forward;
        }
        Vector3 searchPos = this.transform.position + searchDir * (searchDistance + 1);
        // The start point is 6 units out, and each pass steps in by one unit before trying, so the
        // first candidate is at 5 units.
        for(int i = 0; i < searchDistance; i++) {
            searchPos -= searchDir;
            AITarget newTarget = Singleton<AITargetManager>.instance.CreateNavMeshTarget(searchPos, 2f, 101, AITargetManager.AITargetType.AIWander);
            if(newTarget != null) {
                ReceiveTarget(newTarget);
                break;
            }
        }
    }

    /// <summary>
    /// Also available from the component's context menu in the editor. It does nothing if the rat
    /// is already incapacitated. Otherwise it clears awareness, starts the incapacitation dialogue
    /// once, disables the agent, plays the death animation, fires ratDied and rethinks.
    /// </summary>
    [ContextMenu("Incapacitate")]
    public void Incapacitate() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.Incapacitate()");
        }
        if(incapacitated == false) {
            currentTarget = null;
            incapacitated = true;
            SetPlayerAwareness(0f);
            // The dialogue needs both a chapter and a paragraph, and sentIncap limits it to one
            // start per rat.
            if(dialogIncapChapter != "" && dialogIncapParagraph != "" && sentIncap == false) {
                sentIncap = true;
                Singleton<DialogManager>.instance.StartStory(dialogIncapChapter, dialogIncapParagraph, this.transform);
            }
            if(myNavMeshAgent != null) {
                myNavMeshAgent.destination = this.transform.position;
                myNavMeshAgent.enabled = false;
            }
            if(myAnimator != null) {
                myAnimator.SetTrigger ("Die");
                myAnimator.SetBool ("Dead", true);
            }
            ChangeSpeed(AIEnum.NavigationSpeed.Stationary);
            if(ratDied != null)
            {
                ratDied(this);
            }
            ResetAI();
            ForceThink();
        }
    }

    /// <summary>
    /// Reverses Incapacitate: re-enables the agent, clears the Dead bool and resets. Awareness,
    /// dialogue and events are not touched.
    /// </summary>
    public void Recapactitate() {
        if(debug == true)
        {
            Debug.Log("Rat_AI.Recapactitate()");
        }
        if(incapacitated == true) {
            incapacitated = false;
            if(myNavMeshAgent != null) {
                myNavMeshAgent.enabled = true;
            }
            if(myAnimator != null) {
                myAnimator.SetBool ("Dead", false);
            }
            ResetAI();
        }
    }

    /// <summary>
    /// Ignored while immune. Otherwise the stun starts and the rat rethinks at once, so
    /// UpdateAIState switches to the stunned state this frame.
    /// </summary>
    protected void GetStunned(float stunTime) {
        if(stunImmunityTimeLeft <= 0f)
        {
            stunTimeLeft = stunTime;
            // Immunity covers the stun itself plus stunImmunityDuration, counted from the hit.
            stunImmunityTimeLeft = stunTime + stunImmunityDuration;
            ForceThink();
        }
    }

    /// <summary>
    /// Ends the stun and removes immunity together. The stun animation bool is left as it is.
    /// </summary>
    protected void RecoverFromStun() {
        stunTimeLeft = 0f;
        stunImmunityTimeLeft = 0f;
    }
    
    /// <summary>
    /// Called from the looting animation, and each call moves one random item into the bag.
    /// Containers flagged aIInfiniloot are skipped entirely.
    /// </summary>
    public void AnimationEvent_LootGrabbed() {
        if(currentContainer != null && currentContainer.aIInfiniloot == false) {
            if(lootBag != null) {
                Item item = currentContainer.TakeRandomItem();
                if(item != null) {
                    if(debug == true)
                    {
                        Debug.Log("Taking an item (" + item.name + ") from " + currentContainer.name, this);
                    }
                    lootBag.AddItem(item);
                    if (myAnimator != null) {
                        myAnimator.SetBool("Has Loot", true);
                    }
                } else {
                    if(debug == true)
                    {
                        Debug.Log("Could not take an item from " + currentContainer.name, this);
                    }
                }
                // An emptied container is added to targetsToIgnore until the player closes it (see
                // Container_playerClosed). If no targets are left, the AI resets and rethinks.
                if (currentContainer.IsEmpty()) {
                    targetsToIgnore.Add(currentTarget);
                    RemoveCurrentBehaviour();
                    RemoveCurrentTarget();
                    if(targets.Count == 0)
                    {
                        ResetAI();
                        ForceThink();
                    }
                    if(myAnimator != null)
                    {
                        myAnimator.SetBool(animatorLootingBoolName, false);
                    }
                }
            }
            // A full bag, or having no bag, ends looting. UpdateAIState then turns the next target
            // into deliverLoot.
            if(lootBag == null || lootBag.ItemCount() >= maxHeldItems) {
                if(myAnimator != null) {
                    myAnimator.SetBool(animatorLootingBoolName, false);
                }
                ResetAI();
                ForceThink();
            } 
        }
    }

    /// <summary>
    /// Called from the stashing animation, and each call moves one random item from the bag to the
    /// stash. Once the bag is empty, the stash closes, the target is dropped and the rat waits for
    /// the animation before moving.
    /// </summary>
    public void AnimationEvent_LootStashed() {
        if(stashContainer != null) {
            if(lootBag != null) {
                Item item = lootBag.TakeRandomItem();
                if(item != null) {
                    if(debug == true)
                    {
                        Debug.Log("Taking an item (" + item.name + ") from " + stashContainer.name, this);
                    }
                    stashContainer.AddItem(item);
                } else {
                    if(debug == true)
                    {
                        Debug.Log("Could not take an item from " + stashContainer.name, this);
                    }
                }
            }
            // With no bag this is true on the first event, so the stash closes without receiving
            // anything.
            if(lootBag == null || lootBag.IsEmpty()) {
                stashContainer.Close();
                RemoveCurrentTarget();
                ResetAI();
                if(myAnimator != null) {
                    myAnimator.SetBool(animatorStashingBoolName, false);
                    myAnimator.SetBool("Has Loot", false);
                    waitForAnimationToMove = true;
                }
            }
        }
    }

    /// <summary>
    /// The overloads default to targetReachedDistance, and the first also uses the line-of-sight
    /// raycast.
    /// </summary>
    private bool TravelToObject(Transform targetObject) {
        return TravelToObject(targetObject, targetReachedDistance, true);
    }

    private bool TravelToObject(Transform targetObject, bool useRaycast) {
        return TravelToObject(targetObject, targetReachedDistance, useRaycast);
    }

    /// <summary>
    /// Returns true when the rat is within reachedDistance of the agent's destination, or when
    /// targetObject is null. It returns false when there is no agent.
    /// </summary>
    private bool TravelToObject(Transform targetObject, float reachedDistance, bool useRaycast) {
        if(debug == true)
        {
            Debug.Log("Rat_AI.TravelToTarget(" + targetObject.name + ")", this);
        }
        if(myNavMeshAgent != null) {
            if(targetObject != null) {
                // The destination is re-set only when the object has moved away from it. In
                // raycast mode the ray must hit the object itself within visualRange, otherwise
                // the target is dropped and the AI resets.
                if(targetObject.transform.position != myNavMeshAgent.destination) {
                    if(useRaycast == true) {
                        RaycastHit hit = new RaycastHit();
                        if(Physics.Raycast(new Ray(this.transform.position, targetObject.transform.position - this.transform.position), out hit, visualRange, visibleLayers)
                            && hit.collider.gameObject == targetObject.gameObject)
                        {
                            SetNavMeshAgentDestination(targetObject.transform.position);
                        } else {
                            RemoveCurrentTarget();
                            ResetAI();
                        }
                    } else {
                        SetNavMeshAgentDestination(targetObject.transform.position);
                    }
                }
                // Measured to the agent's destination, not to the object, so arrival counts
                // against where the object stood when the destination was last set.
                if(Vector3.Distance(this.transform.position, myNavMeshAgent.destination) < reachedDistance) {
                    return true;
                }
            } else {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A scurry target without an overrideSpeed (&lt;= 0) always gets VeryFast, whatever speed the
    /// behaviour asked for.
    /// </summary>
    protected override void ChangeSpeed (AIEnum.NavigationSpeed newSpeed) {
	    if(currentTarget != null && currentTarget.scurryTarget == true && currentTarget.overrideSpeed <= 0f)
	    {
		    base.ChangeSpeed(AIEnum.NavigationSpeed.VeryFast);
	    }
	    else
	    {
		    base.ChangeSpeed(newSpeed);
	    }
    }

    /// <summary>
    /// Adds frame time divided by the curve's seconds-to-spotted at the current distance. For
    /// example, a curve giving 2 s at 5 units at 60 fps adds about 0.0083 per frame and reaches 1
    /// after about 2 s. It returns true only once awareness is strictly above 1.
    /// </summary>
    protected bool IncreasePlayerAwareness()
    {
        if(incapacitated == false)
        {
            if(GetPlayerAwareness() <= 1f)
            {
                capturePosition = currentTarget.transform.position;
                float myDistance = Vector3.Distance(eyes.transform.position, capturePosition);
                float timeToSpotted = playerAwarenessGainCurve.Evaluate(myDistance);
                SetPlayerAwareness(GetPlayerAwareness() + Time.deltaTime / timeToSpotted);
            }
        }
        return (GetPlayerAwareness() > 1f);
    }

    /// <summary>
    /// Subtracts frame time divided by MaxTimeToAwarenessLoss. With 4 s, awareness goes from 1 to 0
    /// in 4 s. It returns true once awareness is at or below 0, and the last step may leave it
    /// slightly negative.
    /// </summary>
    protected bool DecreasePlayerAwareness()
    {
        if(GetPlayerAwareness() > 0f)
        {
            SetPlayerAwareness(GetPlayerAwareness() - Time.deltaTime / MaxTimeToAwarenessLoss);
        }
        return (GetPlayerAwareness() <= 0f);
    }

    /// <summary>
    /// Casts from the offset start point toward the target's raycastTarget (or the target itself),
    /// up to captureDistance. It succeeds only if the closest hit is that object, so anything
    /// nearer blocks the capture.
    /// </summary>
    private bool CanCaptureTarget(AITarget checkTarget)
    {
        bool retVal = false;
        GameObject myTarget = (checkTarget.raycastTarget != null ? checkTarget.raycastTarget : checkTarget.gameObject);
        Vector3 startPosition = transform.position + captureCheckOffset;
        Ray checkRay = new Ray(startPosition, myTarget.transform.position - startPosition);
        if(debug == true)
        {
            Debug.Log("Can I see my capture target?", this);
        }
        if(hits == null)
        {
            hits = new RaycastHit[20];
        }
        // The shared hits buffer holds 20 results. Any hits beyond those are not returned and
        // cannot be chosen as the closest.
        int numberOfHits = Physics.RaycastNonAlloc(checkRay, hits, captureDistance, captureCheckLayerMask);
        if (numberOfHits > 0)
        {
            int indexOfClosestHit = FootStepManager.IndexOfClosestRaycastHit(startPosition, hits, numberOfHits);
            if(debug == true)
            {
                Debug.Log("I see something.", hits[indexOfClosestHit].collider.gameObject);
            }
            if (hits[indexOfClosestHit].collider.gameObject == myTarget)
            {
                if(debug == true)
                {
                    Debug.Log("I see my target!");
                }
                retVal = true;
            }
            else
            {
                if(debug == true)
                {
                    Debug.Log("I don't see my target(" + myTarget.name + "), I see " + hits[indexOfClosestHit].collider.gameObject.name);
                }
            }
        }
        return retVal;
    }

    protected void FirePlayerSeenEvent()
    {
        if(playerSeen != null)
        {
            playerSeen(this);
        }
    }

    /// <summary>
    /// Virtual, so subclasses can supply awareness from elsewhere. Every awareness decision in this
    /// class reads it through this method.
    /// </summary>
    public virtual float GetPlayerAwareness ()
    {
        return m_playerAwareness;
    }

    /// <summary>
    /// The rumble is decided from the previous value and the requested value, so it fires only on
    /// crossing up to 1. disableAwareness pins the stored value to 0. The indicator and music
    /// update on every call.
    /// </summary>
    public virtual void SetPlayerAwareness (float value)
    {
        bool sendAwarenessRumbleEvent = (m_playerAwareness < 1f && value >= 1f);
        m_playerAwareness = (disableAwareness ? 0f : value);
        UpdateAwarenessIndicator();
        if(sendAwarenessRumbleEvent)
        {
            SendAwarenessRumbleEvent();
        }
    }
    
    public void ToggleAwarenessIndicator(bool newState)
    {
    }

    /// <summary>
    /// Hands movement to root motion for the jump. The agent is paused, the body is unconstrained
    /// and the collider becomes a trigger. The coroutine waits for the jump state, matches the root
    /// to the link end, waits for the state to finish, then restores everything and completes the
    /// link. Without an animator, agent or body it only clears currentMovementCoroutine, so Update
    /// tries again next frame.
    /// </summary>
    private IEnumerator Jump(OffMeshLinkData linkData)
    {
        if(debug == true)
        {
            Debug.Log("Rat_AI.Jump(OffMeshLinkData(" + (linkData.valid == true ? "valid" : "invalid") + "))", this);
        }
        if(myAnimator != null && myNavMeshAgent != null && myRigidbody != null) {
            internalNavMeshAgentEnabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if(myCollider != null)
            {
                myCollider.isTrigger = true;
            }
            myAnimator.applyRootMotion = true;
            myAnimator.SetTrigger("Jump_Trigger");

            // Only the yaw of the direction to the link end is kept, so the rat does not tilt on a
            // sloped jump.
            Quaternion targetRotation = Quaternion.LookRotation(linkData.endPos - this.transform.position);
            Vector3 rotationEulerAngles = targetRotation.eulerAngles;
            rotationEulerAngles.x = 0f;
            rotationEulerAngles.z = 0f;
            targetRotation.eulerAngles = rotationEulerAngles;

            int layerindex = 0;

            //Wait until we're in the correct animation
            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("Rat_Jump_Short"));
            
            // The match runs from the current normalized time (at least 0.07) to 0.55 of the clip,
            // with full position and rotation weight.
            myAnimator.MatchTarget(linkData.endPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), Mathf.Max(0.07f, myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime), 0.55f);

            if(debug == true)
            {
                Debug.Log("Jumping now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                Debug.DrawLine(this.transform.position, linkData.startPos, Color.red, 5f);
            }

            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(layerindex).IsName("Rat_Jump_Short"));


            if(debug == true)
            {
                Debug.Log("Finished jump! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(layerindex).normalizedTime);
                Debug.DrawLine(this.transform.position, linkData.startPos, Color.red, 5f);
            }

            myAnimator.applyRootMotion = false;
            if(myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
            
            // The link is completed only if the agent is back on the navmesh after the jump.
            if(myNavMeshAgent.isOnNavMesh)
            {
                myNavMeshAgent.CompleteOffMeshLink();
            }
            internalNavMeshAgentEnabled = true;
        }

        currentMovementCoroutine = null;
    }

    /// <summary>
    /// Climbing is matched in two phases. The first lines up horizontally on the link start (weight
    /// only on x and z) over the next 0.2 of the clip. The second, after that match ends, moves to
    /// the link end by 0.8 of the clip. Physics and agent settings are handled as in Jump.
    /// </summary>
    private IEnumerator Climb(OffMeshLinkData linkData)
    {
        if(debug == true)
        {
            Debug.Log("Refugee_AI.Climb(OffMeshLinkData(" + (linkData.valid == true ? "valid" : "invalid") + "))", this);
        }
        if(myAnimator != null && myNavMeshAgent != null && myRigidbody != null) {
            internalNavMeshAgentEnabled = false;
            myRigidbody.constraints = RigidbodyConstraints.None;
            if(myCollider != null)
            {
                myCollider.isTrigger = true;
            }
            myAnimator.applyRootMotion = true;
            myAnimator.SetTrigger("Climb");

            Quaternion targetRotation = Quaternion.LookRotation(linkData.endPos - this.transform.position);
            Vector3 rotationEulerAngles = targetRotation.eulerAngles;
            rotationEulerAngles.x = 0f;
            rotationEulerAngles.z = 0f;
            targetRotation.eulerAngles = rotationEulerAngles;

            yield return new WaitUntil(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Rat_Climb_Crate"));

            if(debug == true)
            {
                Debug.Log("Climbing now! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(this.transform.position, linkData.startPos, Color.red, 5f);
            }

            // The y weight of 0 leaves the height to the animation, so the rat slides onto the
            // start point without snapping vertically.
            myAnimator.MatchTarget(linkData.startPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(new Vector3(1f, 0f, 1f), 1f), myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime + 0.2f);

            if(debug == true)
            {
                Debug.Log("Matching target! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(this.transform.position, linkData.startPos, Color.red, 5f);
            }

            yield return new WaitUntil(() => myAnimator.isMatchingTarget);
            yield return new WaitWhile(() => myAnimator.isMatchingTarget);
            // The second match starts only after the first has begun and finished, because
            // MatchTarget does not queue.
            myAnimator.MatchTarget(linkData.endPos, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1f), myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.8f);

            if(debug == true)
            {
                Debug.Log("Finished climb! Current percent complete: " + myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);
                Debug.DrawLine(this.transform.position, linkData.endPos, Color.red, 5f);
            }

            yield return new WaitWhile(() => myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Rat_Climb_Crate"));

            myAnimator.applyRootMotion = false;
            if(myCollider != null)
            {
                myCollider.isTrigger = false;
            }
            myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
            internalNavMeshAgentEnabled = true;
            myNavMeshAgent.CompleteOffMeshLink();
        }
        
        currentMovementCoroutine = null;
        Debug.Log("Ending climb");
    }

    /// <summary>
    /// Teleports to the link end and completes the link in the same frame, with no animation.
    /// </summary>
    private IEnumerator Warp(OffMeshLinkData linkData)
    {
        if(debug == true)
        {
            Debug.Log("Refugee_AI.Warp(OffMeshLinkData(" + (linkData.valid == true ? "valid" : "invalid") + "))", this);
        }
        if(myNavMeshAgent != null) {
            myNavMeshAgent.Warp(linkData.endPos);
            myNavMeshAgent.CompleteOffMeshLink();
        }

        currentMovementCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Moves the rat straight up or down at a fixed horizontal spot while OnLadder is set, then
    /// snaps it to the link end and completes the link. Going up uses the start's x and z, going
    /// down uses the end's x and z, and the rat faces the ladder side in both cases.
    /// </summary>
    private IEnumerator Ladder(OffMeshLinkData linkData)
    {
        if(debug == true)
        {
            Debug.Log("Rat_AI.Ladder(OffMeshLinkData(" + (linkData.valid == true ? "valid" : "invalid") + "))", this);
        }
        if(myNavMeshAgent != null) {
            myNavMeshAgent.autoTraverseOffMeshLink = false;
            NavMeshLink navMeshLink = myNavMeshAgent.navMeshOwner as NavMeshLink;

            Vector3 start;
            Vector3 end;

            Quaternion targetRotation;
            Vector3 climbStart;
            Vector3 climbEnd;
            // The rotation is derived from the link's direction, taken from its low end toward its
            // high end, and only its yaw is kept.
            if(linkData.startPos.y < linkData.endPos.y)
            {
                targetRotation = Quaternion.LookRotation(linkData.endPos - linkData.startPos);
                climbStart = new Vector3(linkData.startPos.x, linkData.startPos.y, linkData.startPos.z);
                climbEnd = new Vector3(linkData.startPos.x, linkData.endPos.y, linkData.startPos.z);
            }
            else
            {
                targetRotation = Quaternion.LookRotation(linkData.startPos - linkData.endPos);
                climbStart = new Vector3(linkData.endPos.x, linkData.startPos.y, linkData.endPos.z);
                climbEnd = new Vector3(linkData.endPos.x, linkData.endPos.y, linkData.endPos.z);
            }
            Vector3 rotationEulerAngles = targetRotation.eulerAngles;
            rotationEulerAngles.x = 0f;
            rotationEulerAngles.z = 0f;
            targetRotation.eulerAngles = rotationEulerAngles;

            if(navMeshLink == null)
            {
                start = new Vector3(climbStart.x, climbStart.y, climbStart.z);
                end = new Vector3(climbStart.x, climbEnd.y, climbStart.z);
            }
            else
            {
                start = new Vector3(climbStart.x, climbStart.y, climbStart.z);
                end = new Vector3(climbStart.x, climbEnd.y, climbStart.z);
            }

            myAnimator.SetBool("OnLadder", true);
            
            // t advances by frame time divided by the link length, so a 3-unit ladder takes about
            // 3 s at roughly one unit per second.
            float t = 0f;
            while(t < 1)
            {
                yield return new WaitForEndOfFrame();
                this.transform.rotation = targetRotation;
                this.transform.position = Vector3.Lerp(start, end, t);
                t += (Time.deltaTime / Vector3.Distance(linkData.startPos, linkData.endPos));
            }
            this.transform.position = linkData.endPos;

            myAnimator.SetBool("OnLadder", false);
            internalNavMeshAgentEnabled = true;
            myNavMeshAgent.CompleteOffMeshLink();

            myNavMeshAgent.autoTraverseOffMeshLink = true;
        }
        currentMovementCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Blends forward toward the target direction over about `time` seconds, then snaps to it
    /// exactly. dirVector keeps forward's y component, so the turn stays level. rotating is true
    /// for the whole turn.
    /// </summary>
    protected IEnumerator RotateTowards(Vector3 rotateTowards, float time)
    {
        rotating = true;
        yield return null;
        Vector3 forwardVector = this.transform.forward;
        Vector3 dirVector = rotateTowards - this.transform.position;
        dirVector.y = this.transform.forward.y;
        float timeToTurn = 0f;
        Quaternion myStartRotation = this.transform.rotation;
        while(timeToTurn < 1f)
        {
            timeToTurn += (Time.deltaTime / time);
            
            this.transform.forward = Vector3.Lerp(forwardVector, dirVector, timeToTurn);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        yield return new WaitForEndOfFrame();
        this.transform.forward = dirVector;
        yield return null;
        rotating = false;
    }

    /// <summary>
    /// Destroys an onion, carrot or tomato scent emitter within 3 units. It looks on the object
    /// first and then on its parent.
    /// </summary>
    private void CheckForLooseSmellItemsNearby(ScentManager.ScentObjectType type, GameObject other){
        ScentEmitter sELooseItem = other.GetComponent(typeof(ScentEmitter)) as ScentEmitter;
        if(sELooseItem == null)
        {
            sELooseItem = other.transform.parent.GetComponent(typeof(ScentEmitter)) as ScentEmitter;
        }
        if(sELooseItem != null) {
            if(sELooseItem.myScentType == ScentManager.ScentObjectType.Onion || sELooseItem.myScentType == ScentManager.ScentObjectType.Carrot || sELooseItem.myScentType == ScentManager.ScentObjectType.Tomato){
                if(Vector3.Distance(transform.position, other.transform.position) < 3f){
                    Destroy(sELooseItem.gameObject);
                }
            }   
        }
    }

    /// <summary>
    /// While enabled and not incapacitated, a hit from a thrown object, a refugee or the player
    /// makes the rat search where it stands, and it rethinks at once. This does not happen while
    /// its current target is the player.
    /// </summary>
    protected virtual void OnCollisionEnter (Collision collision)
	{
        if(debug == true)
        {
            Debug.Log(name + " collided with " + collision.gameObject.name);
        }
        if(this.enabled == true) {
            if(incapacitated == false) {
                // The refugee clause adds nothing, so this reads as "no target, or a target that
                // is not the player".
                if(currentTarget == null || currentTarget.myType != AITargetManager.AITargetType.Player || currentTarget.myType == AITargetManager.AITargetType.Refugee) {
                    if ( collision.gameObject.GetComponentInChildren<ThrownObject>() != null || collision.gameObject.tag == "Refugee" || collision.gameObject.tag == "Player") {
                        if(debug == true)
                        {
                            Debug.Log("Making target at: " + transform.position);
                        }
                        AITarget newTarget = Singleton<AITargetManager>.instance.CreateNavMeshTarget(transform.position, 1f, 95, AITargetManager.AITargetType.Search);
                        if(newTarget != null) {
                            if(debug == true)
                            {
                                Debug.Log("Adding target");
                            }
                            targets.Add(newTarget);
                        }
                        if(collision.gameObject.tag == "Refugee" || collision.gameObject.tag == "Player") {
                            Vector3 lookDirection = collision.transform.position - this.transform.position;
                            lookDirection.y = 0;
                            this.transform.rotation = Quaternion.LookRotation(lookDirection);
                        }
                        currentTarget = null;
                        ForceThink();
                    }
                }
		    }
	    }
	}

    /// <summary>
    /// Picks a band: below 0.1 activates A, below 1 activates B, otherwise C. It switches only when
    /// the band's trigger is inactive, so objects are not toggled every frame. For example, 0.5
    /// activates B and deactivates A and C.
    /// </summary>
    protected void UpdateMusicTriggers()
    {
        if(GetPlayerAwareness() < 0.1f)
        {
            if(musicTriggerA != null && musicTriggerA.activeSelf == false)
            {
                if(musicTriggerA != null)
                {musicTriggerA.SetActive(true);}
                if(musicTriggerB != null)
                {musicTriggerB.SetActive(false);}
                if(musicTriggerC != null)
                {musicTriggerC.SetActive(false);}
            }
        }
        else if(GetPlayerAwareness() < 1f)
        {
            if(musicTriggerB != null && musicTriggerB.activeSelf == false)
            {
                if(musicTriggerA != null)
                {musicTriggerA.SetActive(false);}
                if(musicTriggerB != null)
                {musicTriggerB.SetActive(true);}
                if(musicTriggerC != null)
                {musicTriggerC.SetActive(false);}
            }
        }
        else 
        {
            if(musicTriggerC != null && musicTriggerC.activeSelf == false)
            {
                if(musicTriggerA != null)
                {musicTriggerA.SetActive(false);}
                if(musicTriggerB != null)
                {musicTriggerB.SetActive(false);}
                if(musicTriggerC != null)
                {musicTriggerC.SetActive(true);}
            }
        }
    }

    /// <summary>
    /// Borrows an icon from the WorldspaceIconManager while awareness is above 0 and returns it at
    /// 0. At 1 or above the icon shows Alert. It does nothing unless useAwarenessIcon is set and
    /// the manager is initialised.
    /// </summary>
    public virtual void UpdateAwarenessIndicator()
    {
        if(debug == true)
        {
            Debug.Log("Rat_AI.UpdateAwarenessIndicator()\nSee Player: " + m_seePlayer + "\nHear Something: " + hearSomething + "\nSmell Something: " + smellSomething + "\nFollowing Trail: " + followingTrail, this);
        }
        UpdateMusicTriggers();
        if(useAwarenessIcon == true && Singleton<WorldspaceIconManager>.instance_Initialised == true)
        {
            if(GetPlayerAwareness() >= 1f)
            {
                if(myAwarenessIcon == null)
                {
                    myAwarenessIcon = Singleton<WorldspaceIconManager>.instance.GetRatAwarenessIcon(this.transform);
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
                    myAwarenessIcon = Singleton<WorldspaceIconManager>.instance.GetRatAwarenessIcon(this.transform);
                }
                if(myAwarenessIcon != null)
                {
                    // When several senses are active, the first match decides the icon: sight,
                    // then sound, smell, footprints. With none active it shows Lost while
                    // awareness stays above 0.
                    if(m_seePlayer == true)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Sight, GetPlayerAwareness());
                    }
                    else if(hearSomething == true)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Sound, GetPlayerAwareness());
                    }
                    else if(smellSomething == true)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Smell, GetPlayerAwareness());
                    }
                    else if(followingTrail == true)
                    {
                        myAwarenessIcon.UpdateAwareness(AIAwarenessIcon.AwarenessType.Footprints, GetPlayerAwareness());
                    }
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
                    Singleton<WorldspaceIconManager>.instance.ReturnRatAwarenessIcon(this.transform);
                    myAwarenessIcon = null;
                }
            }
        }
    }

    /// <summary>
    /// Sends one rumble with the configured intensities and duration.
    /// </summary>
    protected void SendAwarenessRumbleEvent()
    {
        Singleton<RumbleManager>.instance.AddRumbleEvent(awarenessRumbleLowIntensity, awarenessRumbleHighIntensity, awarenessRumbleDuration);
    }

    /// <summary>
    /// Runs only once per timeline session. With both components present, physics stops driving the
    /// rat and its collider is off, so the timeline can place it freely.
    /// </summary>
    public override void BeginTimelineControl()
    {
        if(underTimelineControl == false)
        {
            base.BeginTimelineControl();
            if(myCollider != null && myRigidbody != null)
            {
                myRigidbody.useGravity = false;
                myRigidbody.isKinematic = true;
                myCollider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Physics is restored before the base call, so the rat is physical again when base control
    /// ends.
    /// </summary>
    public override void EndTimelineControl()
    {
        if(underTimelineControl == true)
        {
            if(myCollider != null && myRigidbody != null)
            {
                myRigidbody.useGravity = true;
                myRigidbody.isKinematic = false;
                myCollider.enabled = true;
            }
            base.EndTimelineControl();
        }
    }
}
