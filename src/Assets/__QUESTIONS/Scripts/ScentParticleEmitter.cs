/*
 * Connects a scent particle system to the player's smell range. On enable it subscribes to player,
 * wind, smell-range and checkpoint events, and on disable it unsubscribes. The player's SmellRange
 * sphere becomes the trigger's first collider. OnParticleTrigger, throttled by timeBetweenPixies,
 * hands particles inside that trigger to a PixieTrailEffect. SetPlayerSmellRange eases
 * currentSmellRange to a new value over timeToChange, and a checkpoint reset kills live particles
 * and restarts emission after 3 real seconds. Smell ranges come from ScentManager, with a retry
 * every 3 seconds until it initialises.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class ScentParticleEmitter : MonoBehaviour {
    public float currentSmellRange = 5;
    public float normalSmellRange = 5;
    public float activeSmellRange = 10;
    [SerializeField] GameObject player;
    public bool debug;
    public float timeToChange = 1.0f;
    public byte maxAlpha;
    public bool specialAlpha;
    public ParticleSystem myPS;
    public float sprintSmellRange;
    public PixieTrailEffect myIconEffect;
    public float timeBetweenPixies;
    float nextPixie;
    private ParticleSystem.Particle[] theParticles;
    private SphereCollider smellCollider;
    bool LoadNewMegaFlowFrameOnEnable;
    private ParticleSystem ps;
    System.Collections.Generic.List<ParticleSystem.Particle> enter;
    System.Collections.Generic.List<ParticleSystem.Particle> exit;
    System.Collections.Generic.List<ParticleSystem.Particle> inside;
    private int numEnter;
    private int numExit;
    private int numInside;
    private ParticleSystem.Particle particle;
    private float distance;
    private float alpha;
    Coroutine adjustSmellRangeCoroutine;
    void OnEnable () {
        // Each enable resets these ranges to fixed values, overriding the inspector. The
        // ScentManager values read below then replace the normal and sprint ranges.
        currentSmellRange = 10.0f;
        normalSmellRange = 10.0f;
        activeSmellRange = 20.0f;
        sprintSmellRange = 0;


        // Connect to the control delegates
        PlayerManager.playerCharacterSet += PlayerCharacterSet;
        WindAlterator.windAlterated += WindAltered;
        Smell.setPlayerSmellRange += SetPlayerSmellRange;
        SaveManager.checkPointResetStarted += CheckPointResetStarted;
        // The first pixie time is randomised. For example, with timeBetweenPixies 2 at Time 10, it
        // falls between 12 and 14, so emitters do not fire together.
        nextPixie = Time.time + timeBetweenPixies + Random.Range(0.0f, timeBetweenPixies);

        // If the ScentManager is available, take the smell ranges from it
        if (Singleton<ScentManager>.instance_Initialised) {
            sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
            normalSmellRange = Singleton<ScentManager>.instance.normalSmellRange;
            sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
        } else {
            StartCoroutine(DelayedScentRangeInitialization());
        }

        // Catches up on a wind change that arrived while this component was inactive.
        if (LoadNewMegaFlowFrameOnEnable) {
            StartCoroutine(LoadNewMegaFlowFrame());
        }

        // If the player is already fully loaded into the level on first frame, we might not connect to the delegate in time.  
        // If the player manager's player isn't null, we can send this object a pre-emptive message to set it up.
        if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer) {
            SetParticlePlayer(Singleton<PlayerManager>.instance.player.gameObject);
        }
    }

    // If the scent manager isn't loaded or set up at first frame, wait a few seconds and try again.
    public IEnumerator DelayedScentRangeInitialization () {
        // Retries every 3 scaled seconds for as long as the component runs, logging each failure
        // with the time of the next attempt.
        bool initializationSuccessful = false;
        Debug.LogWarning(string.Format("Scent range initialization for {0} failed; will try again when Time = {1}", gameObject.name, Time.time + 3.0f));

        while (!initializationSuccessful) {
            yield return new WaitForSeconds(3.0f);

            if (Singleton<ScentManager>.instance_Initialised) {
                initializationSuccessful = true;
                sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
                normalSmellRange = Singleton<ScentManager>.instance.normalSmellRange;
                sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
            } else {
                Debug.LogWarning(string.Format("Scent range initialization for {0} failed; will try again when Time = {1}",
                    gameObject.name, Time.time + 3.0f));
            }
        }
    }

    /// <summary>
    /// Each null along the chain from player to SmellRange to SphereCollider skips setup silently.
    /// Collider slot 0 holds the smell sphere, and LoadMaskColliders fills slots from 1 upward.
    /// </summary>
    void SetParticlePlayer (GameObject playerToSet) {
        player = playerToSet;

        if (player != null) {
            SmellRange smellRange = player.GetComponentInChildren<SmellRange>();
            if (smellRange != null) {
                smellCollider = smellRange.GetComponent<SphereCollider>();
                if (smellCollider != null) {
                    if (myPS == null) {
                        myPS = GetComponent<ParticleSystem>();
                    }
                    myPS.trigger.SetCollider(0, smellCollider);
                }
            }
        }
    }

    void OnDisable () {
        PlayerManager.playerCharacterSet -= PlayerCharacterSet;
        WindAlterator.windAlterated -= WindAltered;
        Smell.setPlayerSmellRange -= SetPlayerSmellRange;
        SaveManager.checkPointResetStarted -= CheckPointResetStarted;
    }

    void PlayerCharacterSet (PlayerManager.Character character, PlayerMovement_Base playerMovement) {
        SetParticlePlayer(playerMovement.gameObject);
    }

    void CheckPointResetStarted () {
        // The particle buffer is reused and reallocated only when it is missing or smaller than
        // maxParticles.
        if (theParticles == null || theParticles.Length < myPS.main.maxParticles) {
            theParticles = new ParticleSystem.Particle[myPS.main.maxParticles];
        }
        int numParticlesAlive = myPS.GetParticles(theParticles);
        for (int i = 0; i < numParticlesAlive; i++) {
            // A negative remaining lifetime makes each particle die once the array is written
            // back.
            theParticles[i].remainingLifetime = -1.0f;
        }
        myPS.SetParticles(theParticles, numParticlesAlive);
        myPS.Stop();
        // Waits in unscaled time, so the restart does not depend on Time.timeScale.
        StartCoroutine(RestartParticlesAfterASyncDelay(3.0f));
    }

    IEnumerator RestartParticlesAfterASyncDelay (float delay) {
        yield return new WaitForSecondsRealtime(delay);
        myPS.Play();
    }
    IEnumerator RestartParticlesAfterDelay (float delay) {
        yield return new WaitForSeconds(delay);
        myPS.Play();
    }
    void SetPlayerSmellRange (float newRange) {
        // Any ease in progress is stopped, so two eases never write currentSmellRange at once. The
        // new ease starts from the current value.
        if (adjustSmellRangeCoroutine != null) {
            StopCoroutine(adjustSmellRangeCoroutine);
        }
        adjustSmellRangeCoroutine = StartCoroutine(AdjustSmellRange(newRange));
    }

    void WindAltered (bool open, int alteratorIndex) {
        // When the wind alterator opens or closes, it might be from WindAlterator.LoadInitialStatus, which
        // gets called in OnEnable.  Calling StartCoroutine in OnEnable will cause an error.
        if (gameObject.activeInHierarchy && enabled) {
            StartCoroutine(LoadNewMegaFlowFrame());
        } else {
            // StartCoroutine fails on an inactive object, so the work is deferred to the next
            // OnEnable.
            LoadNewMegaFlowFrameOnEnable = true;
        }
    }

    IEnumerator LoadNewMegaFlowFrame () {
        yield return new WaitForEndOfFrame();
    }


    void Start () {
        if (myPS == null) {
            myPS = GetComponent<ParticleSystem>();
        }
    }

    /// <summary>
    /// Adds the collider of each ScentMasking object in the scene as a trigger collider starting at
    /// slot 1, keeping slot 0 for the smell sphere. For example, two maskers with colliders fill
    /// slots 1 and 2.
    /// </summary>
    private void LoadMaskColliders () {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        ScentMasking[] maskers = FindObjectsOfType<ScentMasking>();
        int count = 1;
        foreach (ScentMasking hider in maskers) {
            if (hider != null) {
                Collider col = hider.GetComponent<Collider>();
                if (col != null) {
                    ParticleSystem.TriggerModule trigger = ps.trigger;
                    trigger.SetCollider(count++, col);
                }
            }
        }
    }

    void OnParticleTrigger () {
        // The pixie work runs at most once every timeBetweenPixies seconds, and only when an icon
        // effect is assigned.
        if (myIconEffect != null && Time.time > nextPixie) {
            nextPixie = Time.time + timeBetweenPixies;
            if (myPS == null) {
                myPS = GetComponent<ParticleSystem>();
            }
            if (myPS != null) {
                ParticleSystem ps = myPS;
                if (enter != null && enter.Count > 0) {
                    enter.Clear();
                }
                if (exit != null && exit.Count > 0) {
                    exit.Clear();
                }
                if (inside != null && inside.Count > 0) {
                    inside.Clear();
                }
                // A fresh list receives the particles currently inside the trigger, and these are
                // passed on to the icon effect.
                inside = new System.Collections.Generic.List<ParticleSystem.Particle>();
                numInside = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Inside, inside);
                if (debug) {
                    Debug.Log("Inside: " + numInside + " Enter: " + numEnter + " Exit: " + numExit, this);
                }
                myIconEffect.AddParticlesToSpawn(inside);
            }
        }
    }

    /// <summary>
    /// Eases in 20 steps from the range at the start of the ease. For example, with timeToChange 1
    /// going from 10 to 20, steps are 0.05 s apart and the range is 15 at 0.5 s.
    /// </summary>
    IEnumerator AdjustSmellRange (float newSmellRange) {
        yield return new WaitForEndOfFrame();
        float oldRange = currentSmellRange;
        float currentTime = 0.0f;
        // With timeToChange 0 the loop never runs, and the range jumps straight to the new value.
        float timeInterval = timeToChange / 20.0f;
        while (currentTime < timeToChange) {
            currentSmellRange = Mathf.Lerp(oldRange, newSmellRange, currentTime / timeToChange);
            currentTime += timeInterval;
            yield return new WaitForSeconds(timeInterval);
        }
        // The final assignment ensures the exact target is reached, because the last step is short
        // of it.
        currentSmellRange = newSmellRange;
        yield return new WaitForEndOfFrame();
    }

}
