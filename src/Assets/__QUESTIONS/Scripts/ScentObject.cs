/*
 * Gives a scene object a scent made of base, middle and high note emitters plus a freshness
 * emitter, each set from ScentManager data for the current type and freshness. It also plays an
 * optional AI-detection particle system when the rat can smell the current type. myType and
 * myFreshness are the lasting scent, while myCurrentType and myCurrentFreshness hold whatever
 * override is active. Every override reconfigures all notes and AI detection, and a timed override
 * reverts through a coroutine that calls ResumeMyScent. Setup waits until ScentManager is
 * initialised, and in the lighthouse chase scene non-player scent objects are destroyed instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class ScentObject : MonoBehaviour {
    [Header("Basic Scent Info")]

    public ScentManager.ScentObjectType myType = ScentManager.ScentObjectType.None;
    public ScentManager.ScentObjectFreshness myFreshness = ScentManager.ScentObjectFreshness.Neutral;

    public ScentPoolCaller baseNote;
    public ScentPoolCaller middleNote;
    public ScentPoolCaller highNote;
    public ScentPoolCaller freshnessNote;

    /// <summary>
    /// The particle system to enable for the rat for detecting the scent.  If this is null and the scent type is something of interest, we need a way to spawn a collection of "AI detection" particle systems.
    /// </summary>
    public ParticleSystem myAIDetectPS;

    /// <summary>
    /// Currently for Torbjorn, forces AIDetectPS to emit even if he can't smell its type.
    /// </summary>
    public bool forceAIDetectPSToEmit;

    [Header("Scent Visualization Info")]
    public ScentEffectVisualizer myScentEffectVisualizer;

    [Header("Scent Override Info")]
    public ScentManager.ScentObjectType myCurrentType;
    public ScentManager.ScentObjectFreshness myCurrentFreshness;

    /// <summary>
    /// Handle of the pending timed revert. It is stopped whenever a new override arrives, so an
    /// older timer cannot undo a newer override.
    /// </summary>
    Coroutine resumeMyScentCoroutine = null;
    public const string overrideDurationDescription = "The duration of the scent override, in seconds.\nFor positive values, the scent will revert after the time has passed.\nFor a value of 0, the scent will revert immediately.\nFor negative values, the scent will not revert until another scent override causes it to.";

    /// <summary>
    /// True only in the lighthouse chase scene for non-player types. OnEnable then skips setup, and
    /// Start destroys the object.
    /// </summary>
    protected bool autoDestroy {
        get { return (SceneManager.GetActiveScene().name == "Dev_Level_3_LighthouseChase_Combined" && myType != ScentManager.ScentObjectType.Player_Character); }
    }

    private void OnEnable () {
        if (autoDestroy) {
            return;
        }
        if (Singleton<ScentManager>.instance_Initialised) {
            UpdateScentVisualization();
            UpdateAIDetectionPS();
        } else {
            StartCoroutine(DelayedInitialization());
        }
    }

    IEnumerator DelayedInitialization () {
        // Wait for the scent manager to initialise...
        while (!Singleton<ScentManager>.instance_Initialised) {
            // Polls once a second in scaled time until the manager reports it is initialised.
            yield return new WaitForSeconds(1.0f);
        }
        UpdateScentVisualization();
        UpdateAIDetectionPS();
    }

    void OnDisable () {
        StopCoroutine("DelayedInitialization");
    }

    // Start is called before the first frame update
    void Start () {
        if (autoDestroy) {
            Destroy(gameObject);
        } else if (SceneManager.GetActiveScene().name == "Dev_Level_3_LighthouseChase_Combined" && myType != ScentManager.ScentObjectType.Player_Character) {
            Destroy(gameObject);
        } else {
            // Applying the base scent sets current type and freshness, configures every note and
            // AI detection, and stops any visualizer effect, because the type matches myType.
            ResumeMyScent();
        }
    }

    void UpdateScentVisualization () {
        // Each note gets the manager's data for the current type at its own level. A missing note
        // or unresolved data only logs a warning.
        UpdateNoteData(ref baseNote, ScentManager.NoteLevel.Low);
        UpdateNoteData(ref middleNote, ScentManager.NoteLevel.Mid);
        UpdateNoteData(ref highNote, ScentManager.NoteLevel.High);
        UpdateFreshnessNoteData();
    }

    void UpdateNoteData (ref ScentPoolCaller note, ScentManager.NoteLevel level) {
        if (note != null) {
            ScentManager.ReturnNoteData data = Singleton<ScentManager>.instance.ResolveNoteDataForScentTypeObjectNoteLevel(myCurrentType, level);

            if (data != null) {
                // Player-character notes are configured but left disabled, so only non-player
                // types emit.
                ApplyNoteDataToScentPoolCaller(ref note, data, (myCurrentType != ScentManager.ScentObjectType.Player_Character));
            } else {
                Debug.LogWarning("The ScentManager did not resolve data for this note!\n" +
                    "ScentObject type: " + myCurrentType.ToString() +
                    "\nNote Level: " + level.ToString(), note);
            }
        } else {
            Debug.LogWarning("This ScentObject has no " + level.ToString() + " note!", this);
        }
    }

    void UpdateFreshnessNoteData () {
        if (freshnessNote != null) {
            // Default data serves Neutral and any other unlisted freshness, tagged with note type
            // None.
            ScentManager.ReturnNoteData data = Singleton<ScentManager>.instance.defaultNoteData;

            // Rotten borrows the type's Low-level data and Fresh its High-level data, each
            // retagged with the matching freshness note type.
            switch (myCurrentFreshness) {
                case ScentManager.ScentObjectFreshness.Rotten:
                    data = Singleton<ScentManager>.instance.ResolveNoteDataForScentTypeObjectNoteLevel(myCurrentType, ScentManager.NoteLevel.Low);
                    if (data != null) data.noteType = ScentManager.ScentNoteType.Rotten;
                    break;

                case ScentManager.ScentObjectFreshness.Fresh:
                    data = Singleton<ScentManager>.instance.ResolveNoteDataForScentTypeObjectNoteLevel(myCurrentType, ScentManager.NoteLevel.High);
                    if (data != null) data.noteType = ScentManager.ScentNoteType.Fresh;
                    break;

                default:
                    if (data != null) data.noteType = ScentManager.ScentNoteType.None;
                    break;
            }

            if (data != null) {
                // The freshness emitter runs only when freshness is not Neutral.
                ApplyNoteDataToScentPoolCaller(ref freshnessNote, data, (myCurrentFreshness != ScentManager.ScentObjectFreshness.Neutral));
            } else {
                Debug.LogWarning("The ScentManager did not resolve data for freshness note!\n" +
                    "Current Freshness: " + myCurrentFreshness.ToString(), freshnessNote);
            }
        } else {
            Debug.LogWarning("This ScentObject has no freshness note!", this);
        }
    }

    void ApplyNoteDataToScentPoolCaller (ref ScentPoolCaller note, ScentManager.ReturnNoteData data, bool shouldEmit) {
        // The pool caller is switched off while its fields change and ends enabled only when
        // shouldEmit is true.
        note.enabled = false;
        note.myBaseScentType = data.noteType;
        note.myType = myType;
        note.lifetime = data.duration;
        // Negative emission rates are clamped. For example, -3 becomes 0.
        note.emitRate = Mathf.Max(data.emissionRate, 0);
        note.enabled = shouldEmit;
    }

    void UpdateAIDetectionPS () {
        if (Singleton<ScentManager>.instance_Initialised) {
            if (myAIDetectPS != null) {
                // forceAIDetectPSToEmit plays the system even when the rat cannot smell the type.
                // Otherwise emission stops but existing particles live out their lifetimes.
                if (Singleton<ScentManager>.instance.RatCanSmell(myCurrentType) || forceAIDetectPSToEmit) {
                    myAIDetectPS.Play();
                } else {
                    myAIDetectPS.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                }
            }
        } else {
            // If the manager is not ready, the whole detection object is deactivated rather than
            // stopped.
            Debug.LogWarning("The Scent Manager is not initialised yet.  This scent won't be detectable by AI!", this);
            if (myAIDetectPS != null) {
                myAIDetectPS.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Overloads without a duration pass -100, which keeps the override in place. Overloads without
    /// a freshness keep the current freshness.
    /// </summary>
    public void OverrideScentType (ScentManager.ScentObjectType newType) {
        OverrideScentType(newType, myCurrentFreshness, -100.0f);
    }

    public void OverrideScentType (ScentManager.ScentObjectType newType, ScentManager.ScentObjectFreshness newFreshness) {
        OverrideScentType(newType, newFreshness, -100.0f);
    }

    public void OverrideScentType (ScentManager.ScentObjectType newType, float duration) {
        OverrideScentType(newType, myCurrentFreshness, duration);
    }

    public void OverrideScentType (ScentManager.ScentObjectType newType, ScentManager.ScentObjectFreshness newFreshness, float duration) {
        // Cancels a pending revert so it cannot undo this new override.
        if (resumeMyScentCoroutine != null) {
            StopCoroutine(resumeMyScentCoroutine);
        }
        myCurrentType = newType;
        myCurrentFreshness = newFreshness;
        UpdateScentVisualization();
        UpdateAIDetectionPS();

        // If the duration is zero, revert immediately
        // If the duration is positive, start the effect and revert in that many seconds
        // Otherwise, the override stays active.
        if (duration == 0.0f) {
            // A zero duration applies the override and reverts at once. The revert passes -1, so
            // the visualizer stops.
            ResumeMyScent();
        } else if (duration > 0.0f) {
            // A positive duration, such as 5, reverts to the base scent after 5 scaled seconds and
            // runs the visualizer for that time.
            resumeMyScentCoroutine = StartCoroutine(ResumeMyScent(duration));
            if (myScentEffectVisualizer != null) {
                myScentEffectVisualizer.StartEffect(newType, duration);
            }
        } else if (myScentEffectVisualizer != null) {
            // For negative durations, the effect stops when reverting to the base type, or when
            // overriding to None with the default -100. So OverrideScentType(None) stops effects,
            // while OverrideScentType(None, -2f) starts an effect for None.
            if (((newType == myType) || ((newType == ScentManager.ScentObjectType.None) && (duration == -100)))) {
                myScentEffectVisualizer.StopEffects();
            } else {
                myScentEffectVisualizer.StartEffect(newType);
            }
        }

    }

    public void ResumeMyScent () {
        OverrideScentType(myType, myFreshness, -1.0f);
    }

    IEnumerator ResumeMyScent (float waitTime) {
        yield return new WaitForSeconds(waitTime);
        // The handle is cleared first, so the OverrideScentType call inside ResumeMyScent does not
        // try to stop this running coroutine.
        resumeMyScentCoroutine = null;
        ResumeMyScent();
    }

}
