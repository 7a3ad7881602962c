/*
 * Moves a pursuer along a Cinemachine dolly track behind the player, setting cart speed from its
 * distance to the player and handing movement to animation root motion for attacks and climbs.
 * Update measures that distance every frame, but only the ChasePlayer state picks a new speed, and
 * it does so on an interval. The Animator's "Forward" and "Turn" floats follow the cart speed and
 * the change in yaw. The SmashObstacle and Climb coroutines switch off the cart, wait on animator
 * states and then return to ChasePlayer, and the shared currentCoroutine field lets only one of
 * them run at a time. Getting within minSpeedDistance starts an overhand attack, and the smash
 * animation event reloads the scene if the player is still that close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.SceneManagement;

public class Scumsnout_AI_LighthouseChase_Cart : MonoBehaviour
{
    public bool debug;
    public State currentState;
    [HeaderAttribute("External References")]
    public Transform player;
    public Animator myAnimator;
    public Rigidbody myRigidbody;
    public Collider myCollider;
    public Transform myHitPoint;
    public CinemachineDollyCart myCart;
    [HeaderAttribute("Speed Variables")]
    public float minSpeed;
    public float maxSpeed;
    public float minSpeedDistance;
    public float maxSpeedDistance;
    public float updateSpeedInterval;
    /// <summary>
    /// Time.time after which ChasePlayer may pick a new speed; it starts at 0, so the first chase
    /// frame updates at once.
    /// </summary>
    private float nextUpdateSpeedTime;
    public float animatorForwardMultiplier;
    public float animatorTurnMultiplier;

    /// <summary>
    /// Only ChasePlayer does work in Update; in the other states a coroutine or the capture owns
    /// the character, and the cart keeps its last speed.
    /// </summary>
    public enum State
    {
        ChasePlayer,
        CapturePlayer,
        SmashObstacle,
        ClimbObstacle
    }

    /// <summary>
    /// These values go into the Animator's "Attack_Kind" integer; obstacles give a plain number
    /// that is cast to this enum, so their numbers must match these.
    /// </summary>
    public enum AttackKind
    {
        Random = -1,
        Sideswipe = 0,
        Backhand = 1,
        Overhand = 2,
        Punt = 3
    }

    private float lastRotation;
    private float distanceToPlayer;
    /// <summary>
    /// Non-null while a smash or climb coroutine runs; every start checks it so the two never
    /// overlap, and each coroutine clears it as its last step.
    /// </summary>
    private Coroutine currentCoroutine;
    private Scumsnout_SmashableObstacle currentSmashableObstacle;
    /// <summary>
    /// Set by Stop and cleared by Resume; it forces the chase speed to zero without leaving the
    /// ChasePlayer state.
    /// </summary>
    private bool stopped;

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a disabled chaser from handling
        // these static events.
        CapturePlayer.playerCaptured += CapturePlayer_playerCaptured;
        SaveManager.checkPointReset += SaveManager_checkPointReset;
    }

    void OnDisable()
    {
        CapturePlayer.playerCaptured -= CapturePlayer_playerCaptured;
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

    private void CapturePlayer_playerCaptured(GameObject capturedBy, GameObject playerObject)
    {
        // Leaving ChasePlayer stops speed updates while the scene reloads.
        currentState = State.CapturePlayer;
        ScreenFade.LoadLevel(SceneManager.GetActiveScene().name);
    }

    private void SaveManager_checkPointReset()
    {
        if (myCart != null)
            myCart.m_Position = 0;

        currentState = State.ChasePlayer;
        myCart.m_Speed = 0;
        myAnimator.SetFloat("Forward", 0);
        // Pushing the next update one interval ahead keeps the cart still for that long after the
        // rewind.
        nextUpdateSpeedTime = Time.time + updateSpeedInterval;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (myAnimator == null)
            myAnimator = GetComponent(typeof(Animator)) as Animator;

        if (myRigidbody == null)
            myRigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;

        if (myCart == null)
            myCart = GetComponent(typeof(CinemachineDollyCart)) as CinemachineDollyCart;

        lastRotation = transform.eulerAngles.y;
    }

    // Update is called once per frame
    void Update()
    {
        // The distance is refreshed in every state, because AnimationEvent_ObstacleSmashed reads
        // it after an attack.
        distanceToPlayer = Vector3.Distance(transform.position, player.position);

        switch (currentState)
        {
            case State.ChasePlayer:
                ChasePlayer();                    
                break;
            case State.CapturePlayer:
                break;
            case State.SmashObstacle:
                break;
            case State.ClimbObstacle:
                break;
            default:
                break;
        }

        UpdateAnimator();        
    }

    private void ChasePlayer()
    {
        if (Time.time > nextUpdateSpeedTime)
        {
            UpdateSpeed();
            nextUpdateSpeedTime = Time.time + updateSpeedInterval;
        }
    }

    private void UpdateSpeed()
    {
        if (myCart != null)
        {
            // Any state other than ChasePlayer leaves this at 0, so calling Stop or Resume during
            // a smash or climb sets the cart speed to zero.
            float newSpeed = 0;

            switch (currentState)
            {
                case State.ChasePlayer:
                    if (stopped)
                    {
                        newSpeed = 0;
                    }
                    else if (distanceToPlayer > maxSpeedDistance)
                    {
                        newSpeed = maxSpeed;
                    }
                    else if (distanceToPlayer < minSpeedDistance)
                    {
                        newSpeed = minSpeed;

                        // An attack started here has no obstacle, so the smash event only restores
                        // the cart and checks the distance.
                        if (currentCoroutine == null)
                        {
                            currentCoroutine = StartCoroutine(SmashObstacle(AttackKind.Overhand));
                        }
                    }
                    else
                    {
                        // Example: with minSpeed 2, maxSpeed 8, minSpeedDistance 5 and
                        // maxSpeedDistance 15, a distance of 10 gives t = 0.5 and a speed of 5.
                        newSpeed = Mathf.Lerp(minSpeed, maxSpeed, (distanceToPlayer - minSpeedDistance) / (maxSpeedDistance - minSpeedDistance));
                    }
                    break;
            }

            myCart.m_Speed = newSpeed;
            myAnimator.SetFloat("Forward", newSpeed * animatorForwardMultiplier);
        }
    }

    private void UpdateAnimator()
    {
        if (myAnimator != null)
        {
            // DeltaAngle returns the shortest signed difference, so going from 359 to 1 degrees
            // counts as +2; 2 degrees over a 0.02 s frame gives 100 degrees per second before the
            // multiplier.
            float newTurn = Mathf.DeltaAngle(lastRotation, transform.eulerAngles.y) / Time.deltaTime * animatorTurnMultiplier;
            myAnimator.SetFloat("Turn", newTurn);
            lastRotation = transform.eulerAngles.y;
        }
    }

    public void EnteredSmashableObstacle(Scumsnout_SmashableObstacle newObstacle)
    {
        if (debug)
            Debug.Log($"Scumsnout_AI_LighthouseChase.EnteredSmashableObstacle({newObstacle.name})", this);

        // An obstacle entered while an attack or climb runs is ignored, not queued.
        if (newObstacle != null && currentCoroutine == null && currentSmashableObstacle == null)
        {
            currentSmashableObstacle = newObstacle;
            currentCoroutine = StartCoroutine(SmashObstacle((AttackKind)currentSmashableObstacle.attackKind));
        }
    }

    IEnumerator SmashObstacle(AttackKind attackKind)
    {
        currentState = State.SmashObstacle;

        // With the cart off and root motion on, the attack animation moves the body instead of the
        // track.
        myCart.enabled = false;
        myAnimator.applyRootMotion = true;

        if (myAnimator != null)
        {            
            myAnimator.SetInteger("Attack_Kind", (int)attackKind);
            myAnimator.SetTrigger("Attack");

            int upperBodyLayer = myAnimator.GetLayerIndex("Upper Body Attacks");
            if (debug)
                Debug.Log(string.Concat("started attack on layer ", upperBodyLayer));

            // Waits for the upper-body layer to enter a state tagged "Attack" and then to leave
            // it; until both happen currentCoroutine stays set, so no other smash or climb can
            // start.
            yield return new WaitUntil(() => (myAnimator.GetCurrentAnimatorStateInfo(upperBodyLayer).IsTag("Attack")));

            if (debug)
                Debug.Log(string.Concat("has attacked on layer ", upperBodyLayer));

            yield return new WaitWhile(() => (myAnimator.GetCurrentAnimatorStateInfo(upperBodyLayer).IsTag("Attack")));

            if (debug)
                Debug.Log(string.Concat("finished attack on layer ", upperBodyLayer));
        }

        // The cart and root motion are restored in AnimationEvent_ObstacleSmashed, not here, so
        // the attack clip must fire that event.
        currentCoroutine = null;
        currentState = State.ChasePlayer;
    }

    /// <summary>
    /// Called by an animation event at the hit frame: it breaks the current obstacle at myHitPoint
    /// and returns movement to the cart, and if the player is within minSpeedDistance it reloads
    /// the scene, which is how a close attack catches the player.
    /// </summary>
    public void AnimationEvent_ObstacleSmashed()
    {
        if (currentSmashableObstacle != null)
        {
            currentSmashableObstacle.SmashAtPoint(myHitPoint.position);
            currentSmashableObstacle = null;
        }

        myAnimator.applyRootMotion = false;
        myCart.enabled = true;

        if (distanceToPlayer < minSpeedDistance)
        {
            if (debug)
                Debug.Log("Reset Checkpoint");

            ScreenFade.LoadLevel(SceneManager.GetActiveScene().name);
        }
    }

    public void EnteredClimb(Scumsnout_Climb newClimb)
    {
        if (newClimb != null && currentCoroutine == null)
        {
            currentCoroutine = StartCoroutine(Climb(newClimb));
        }
    }

    private IEnumerator Climb(Scumsnout_Climb climb)
    {
        currentState = State.ClimbObstacle;

        // If the animator, cart or rigidbody is missing, the climb is skipped and the state goes
        // straight back to chasing.
        if (myAnimator != null && myCart != null && myRigidbody != null)
        {
            myCart.enabled = false;
            // Freeing rotation and turning the collider into a trigger lets root motion carry the
            // body over the obstacle without hitting it.
            myRigidbody.constraints = RigidbodyConstraints.None;
            myAnimator.applyRootMotion = true;
            myAnimator.SetTrigger("Climb");
            
            if (myCollider != null)
                myCollider.isTrigger = true;

            if (debug)
            {
                Debug.Log(string.Concat("Matching target! Current percent complete: ", myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime));
                Debug.DrawLine(transform.position, climb.transform.position, Color.red, 5);
            }

            yield return new WaitUntil(() => (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb 2m")));
                       
            // Moves the root toward the climb transform from the clip's current normalized time up
            // to 0.3 of the clip.
            myAnimator.MatchTarget(climb.transform.position, climb.transform.rotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.one, 1), myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.3f);

            if (debug)
            {
                Debug.Log(string.Concat("Jumping now! Current percent complete: ", myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime));
                Debug.DrawLine(transform.position, climb.transform.position, Color.red, 5);
            }

            yield return new WaitWhile(() => (myAnimator.GetCurrentAnimatorStateInfo(0).IsName("Climb 2m")));

            if (myCollider != null)
                myCollider.isTrigger = false;

            if (debug)
            {
                Debug.Log(string.Concat("Finished jump! Current percent complete: ", myAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime));
                Debug.DrawLine(transform.position, climb.transform.position, Color.red, 5);
            }

            myAnimator.applyRootMotion = false;
            myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            myCart.m_Path = climb.newPath;
            // Puts the cart on the climb's new path at the point closest to where the animation
            // left the body, so it does not snap back; the search starts at segment 0 with radius
            // 1 and 50 samples per segment, and the result is converted into the cart's position
            // units.
            myCart.m_Position = myCart.m_Path.FromPathNativeUnits(myCart.m_Path.FindClosestPoint(transform.position, 0, 1, 50), myCart.m_PositionUnits);
            myCart.enabled = true;
        }

        currentCoroutine = null;
        currentState = State.ChasePlayer;
    }

    public void Stop()
    {
        stopped = true;
        // Calling UpdateSpeed here applies the change at once instead of waiting for the next
        // interval.
        UpdateSpeed();
    }

    public void Resume()
    {
        stopped = false;
        UpdateSpeed();
    }
}
