using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SaveManager;

/// <summary>
/// Basic smelling class where the player ability to smell effects objects in the world (the smell effect range).
/// </summary>
public class Smell : PlayerAbility
{
    #region Global Declaration

    /// <summary>
    /// Has no default, so it stays 0 until copied from ScentManager in OnEnable or by the delayed
    /// retry.
    /// </summary>
    public float sprintSmellRange { get; private set; }

    public float normalSmellRange { get; private set; } = 5f;

    public float activeSmellRange { get; private set; } = 10f;

    /// <summary>
    /// Seconds for range and alpha transitions. It also divides deltaTime in NewSprintSpeedFactor,
    /// so it must be above zero.
    /// </summary>
    public float timeToChange = 1.0f;

    [HideInInspector]
    public bool ignoreControlLock;               // if false, control lock prevents smell
    public bool activeSmelling = false;          // currently using active smelling

    public PlayerMovement_Base myPlayerMovement;
    public GameObject scentLevelOneRoot;
    public GameObject scentLevelTwoRoot;
    public DumbNavMeshAI myAI;
    public ParticleSystem windIndicator;
    public ScentIndicator scentIndicatorPrefab;
    public int maxScentIndicators;
    public float minStrengthToShowIndicators;
    public float indicatorFadeTime;
    public List<ScentIndicator> myScentIndicators;

    public Transform scentIndicatorIconParent;
    public Image scentIndicatorIconPrefab;
    public List<Image> myScentIndicatorIcons;

    public List<ScentManager.ScentData> myScentData;           // strengths to scent objects
    /// <summary>
    /// Applied once per FixedUpdate, so the decay per second depends on the fixed timestep: 0.02 at
    /// 50 Hz is 1 per second.
    /// </summary>
    public float scentStrengthDecay;                            // decay per physics step
    public float scentStrengthPerDetection;                     // addition per detection event
    public float scentStrengthMaximum;                          // maximum scent strength

    public float scentDetectCooldown;

    /// <summary>
    /// Sorting and removal of zero-strength data run at most once per interval.
    /// </summary>
    public float sortInterval;
    private float nextSortTime;

    public float indicatorRotationIncrements;

    public float scentLearnDistance;

    [Header("Smell")]

    public SphereCollider smellRange;                           // the smell sphere collider

    /// <summary> Current Smell Range </summary>
    private float currentRange;

    /// <summary> Range used for visuals </summary>
    private float visualRange;
    [Range(0, 1)]
    public float normalScentAlpha;
    [Range(0, 1)]
    public float activeScentAlpha;

    /// <summary> Current Scent Effect Transparency </summary>
    private float currentScentEffectAlpha;

    /// <summary> Trasnparency used for graphics </summary>
    private float trueScentEffectAlpha;

    /// <summary> Is the player sprinting </summary>
    public bool sprinting;

    public SmellPrintVisualizer mySmellPrintVisualizer;

    public ScentParticleEmitter[] myScentEmitters;

    public Slingshot mySlingshot;

    public GameObject xRayCamera;

    // Active smell mechanic
    // Refactoring into a smaller, efficient function.
    public ActivateInteractionHighlights myHighlights;

    // Sprint Speed variable
    [SerializeField]
    private float _sprintSpeedFactor;
    // Position Vector
    private Vector4 positionVector;

    /// <summary> Event for when the player starts using their ability to smell perception </summary>
    /// <param name="turnOn">Start or End Smell perception</param>
    public delegate void PlayerActiveSmell(bool turnOn);
    /// <summary>
    /// These events are static, so subscribers hear every Smell instance.
    /// </summary>
    public static event PlayerActiveSmell playerActiveSmell;

    public delegate void SetPlayerSmellRange(float smellRange);
    public static event SetPlayerSmellRange setPlayerSmellRange;

    #endregion

    #region Setup

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();

        // Both ranges start at the normal value. UpdateSmellVariablesInstantly then pushes
        // trueScentEffectAlpha to the shader before any transition runs.
        currentRange = normalSmellRange;
        visualRange = normalSmellRange;
        currentScentEffectAlpha = normalSmellRange;
        trueScentEffectAlpha = normalScentAlpha;

        UpdateSmellVariablesInstantly();
    }

    /// <summary>
    /// Ranges come from ScentManager when it is ready. Otherwise they are retried later and keep
    /// their current values meanwhile.
    /// </summary>
    private void OnEnable()
    {
        if (Singleton<ScentManager>.instance_Initialised)
        {
            sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
            normalSmellRange = Singleton<ScentManager>.instance.normalSmellRange;
            activeSmellRange = Singleton<ScentManager>.instance.activeSmellRange;
        }
        else
        {
            StartCoroutine(DelayedScentRangeInitialization());
        }

        // Subscriptions are paired with OnDisable so the static events do not keep calling a
        // disabled instance.
        ControlManager.disablePlayerControl += ControlManager_disablePlayerControl;
        SaveManager.checkPointResetStarted += CheckpointResetStarted;
    }

    private void OnDisable()
    {
        ControlManager.disablePlayerControl -= ControlManager_disablePlayerControl;
        SaveManager.checkPointResetStarted -= CheckpointResetStarted;
    }

    private void CheckpointResetStarted()
    {
        EndAbility();
    }

    /// <summary>
    /// Polls every 3 seconds until ScentManager is initialised and never gives up, logging each
    /// failed attempt.
    /// </summary>
    public IEnumerator DelayedScentRangeInitialization()
    {
        bool initializationSuccessful = false;

        Debug.LogWarning($"Scent range initialization for {gameObject.name} failed; will try again when Time = {Time.time + 3.0f}");
        while (!initializationSuccessful)
        {
            yield return new WaitForSeconds(3.0f);

            if (Singleton<ScentManager>.instance_Initialised)
            {
                initializationSuccessful = true;

                sprintSmellRange = Singleton<ScentManager>.instance.sprintSmellRange;
                normalSmellRange = Singleton<ScentManager>.instance.normalSmellRange;
                activeSmellRange = Singleton<ScentManager>.instance.activeSmellRange;
                UpdateSmellVariablesInstantly();
            }
            else
            {
                Debug.LogWarning($"Scent range initialization for {gameObject.name} failed; will try again when Time = {Time.time + 3.0f}");
            }
        }
    }

    /// <summary>
    /// Stops active smelling only if it is running and the disabled types include ActiveSense.
    /// </summary>
    private void ControlManager_disablePlayerControl(params ControlManager.ControlType[] types)
    {
        if (!activeSmelling)
            return;
        foreach (var item in types)
        {
            if (item == ControlManager.ControlType.ActiveSense)
            {
                StopSmelling();
                return;
            }
        }
    }

    /// <summary>
    /// sprinting is true only in Scurry. AdjustSmell runs only when that changes, and entering a
    /// sprint sets the speed factor to 1 so the shader radius starts full.
    /// </summary>
    public void UpdateMobilityMode(PlayerMovement.MovementMode newMovementMode)
    {
        if (debug) Debug.Log("Smell Changed Movement mode to: " + newMovementMode.ToString());

        // If movement mode has changed and sprinting = true, set sprinting to false.
        if (sprinting)
        {
            sprinting = (newMovementMode == PlayerMovement.MovementMode.Scurry);
            if (!sprinting)
            {
                AdjustSmell();
            }
        }

        // If movement mode has NOT changed and sprinting = false, set sprint to true and adjust smell.
        else if (!sprinting)
        {
            sprinting = (newMovementMode == PlayerMovement.MovementMode.Scurry);
            if (sprinting)
            {
                AdjustSmell();
                ForceSprintSpeedFactor(1);
            }
        }
    }



    public void NewSprintSpeedFactor(float newSprintSpeed)
    {
        // Eases toward the target by deltaTime / timeToChange of the gap each call, clamped to
        // 0..1. From 0.5 toward 1.1 at 60 fps with timeToChange 1: 0.5 + 0.6/60 = 0.51.
        _sprintSpeedFactor = Mathf.Clamp01(Mathf.Lerp(_sprintSpeedFactor, newSprintSpeed, Time.deltaTime / timeToChange));
    }
    private void ForceSprintSpeedFactor(float newSprintSpeed)
    {
        _sprintSpeedFactor = newSprintSpeed;
    }

    protected override void Update()
    {
        base.Update();

        // nextSortTime only advances once myScentData exists, so sorting is retried every frame
        // until then.
        if (Time.time > nextSortTime)
        {
            if (myScentData != null)
            {
                SortScentData();
                nextSortTime = Time.time + sortInterval;
            }
        }

        // interrupted, stop smelling (if applicable)
        if (activeSmelling)
            if (myPlayerMovement != null)
                if (!myPlayerMovement.isGrounded)
                    EndAbility();
    }

    #endregion

    /// <summary>
    /// Decay floors at 0, and SortScentData then drops entries at 0.
    /// </summary>
    private void FixedUpdate()
    {
        // scent decay
        foreach (ScentManager.ScentData myScentDatum in myScentData)
        {
            // decay, but boundary checked to be at minimum 0
            myScentDatum.strength = Mathf.Max(myScentDatum.strength - scentStrengthDecay, 0);
        }
    }

    /// <summary>
    /// Update Shader Global Variables
    /// </summary>
    public void LateUpdate()
    {
        // Skipped while timeScale is 0, so the shader keeps the last PlayerPosition while paused.
        if (Time.timeScale > 0)
        {
            // xyz is the position 0.5 above the player; w carries the radius shaders use.
            positionVector = smellOffset + transform.position;
            if (sprinting)
                positionVector.w = visualRange * _sprintSpeedFactor;
            else
            {
                if (_sprintSpeedFactor < 1)
                {
                    // The target of 1.1 lies above the clamp, so the factor reaches exactly 1
                    // instead of only approaching it, and this branch then stops.
                    NewSprintSpeedFactor(1.1f);
                    positionVector.w = visualRange * _sprintSpeedFactor;
                }
                else
                    positionVector.w = visualRange;
            }
            // The property name must match the one the shaders read.
            Shader.SetGlobalVector("PlayerPosition", positionVector);
        }
    }

    // PlayerAbility Functions are used by the InputManager for proper ability handling

    /// <summary>
    /// Use the smell ability
    /// </summary>
    protected override void UseAbility()
    {
        // Starts only if ActiveSense control is enabled (or ignoreControlLock is set), the
        // slingshot is not active and the player is grounded. Missing slingshot or movement
        // references do not block it.
        if (debug) Debug.Log("Smell.UseAbility()");

        // if player control unlocked for active smell AND player is not slinging...
        if (ignoreControlLock || Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.ActiveSense))
            if (!mySlingshot || !mySlingshot.slingshotActive)
                if (!myPlayerMovement || myPlayerMovement.isGrounded)
                {
                    // Set active smelling to true
                    this.activeSmelling = true;

                    // Set smell radius and currents values using function
                    AdjustSmell();

                    // Ping OnActiveSmell event (if exists)
                    if (playerActiveSmell != null)
                        playerActiveSmell(activeSmelling);

                    // Level one visuals show only outside active smelling, level two only during
                    // it.
                    if (scentLevelOneRoot != null)
                        scentLevelOneRoot.SetActive(!activeSmelling);

                    if (scentLevelTwoRoot != null)
                        scentLevelTwoRoot.SetActive(activeSmelling);

                    if (xRayCamera != null)
                        xRayCamera.SetActive(true);

                    // show scent-interaction highlights
                    if (myHighlights != null)
                        myHighlights.ActivateHighlightsAtRange(activeSmellRange);
                }
    }

    /// <summary>
    /// End active smelling
    /// </summary>
    protected override void EndAbility()
    {
        // Does nothing unless active smelling, so checkpoint resets and repeated calls from Update
        // have no effect then.
        if (debug) Debug.Log("Smell.EndAbility()");
        // if currently active smelling...
        if (this.activeSmelling)
        {
            // Set active smelling to false
            this.activeSmelling = false;

            // Set smell radius and currents values using function
            AdjustSmell();

            // Ping OnActiveSmell event (if exists)
            if (playerActiveSmell != null)
                playerActiveSmell(activeSmelling);

            if (scentLevelOneRoot != null)
                scentLevelOneRoot.SetActive(!activeSmelling);

            if (scentLevelTwoRoot != null)
                scentLevelTwoRoot.SetActive(activeSmelling);

            if (xRayCamera != null)
                xRayCamera.SetActive(false);

            if (myHighlights != null)
                myHighlights.DeactivateHighlights();
        }
    }




    /// <summary>
    /// forcibly stop active smelling (e.g. if fallen off ledge)
    /// </summary>
    public void StopSmelling()
    {
        // Ends active smelling only if it is running.
        if (activeSmelling)
            EndAbility();
    }



    #region Smell Range Control

    /// <summary>
    /// Set smell range to current state
    /// </summary>
    private void AdjustSmell()
    {
        // Assert smell range is valid
        if (smellRange != null)
        {
            // Without the smellRange collider nothing here runs: no range event and no transition.
            currentRange = this.normalSmellRange;
            currentScentEffectAlpha = this.normalScentAlpha;

            // change smell radius
            if (activeSmelling)
            {
                // Active smelling takes precedence over sprinting.
                currentRange = activeSmellRange;
                currentScentEffectAlpha = this.activeScentAlpha;
            }
            if (activeSmelling)
            {
                if (mySmellPrintVisualizer != null)
                {
                    mySmellPrintVisualizer.activeMode = true;
                }

                if (myScentEmitters != null)
                {
                    foreach (ScentParticleEmitter emitter in myScentEmitters)
                    {
                        if (emitter != null)
                        {
                            // Emitters get alpha 128 (255 with specialAlpha) during active
                            // smelling and 0 otherwise.
                            emitter.maxAlpha = 128;
                            if (emitter.specialAlpha)
                                emitter.maxAlpha = 255;
                        }
                    }
                }
            }
            else if (sprinting)
            {
                currentScentEffectAlpha = this.normalScentAlpha;
                // Sprinting uses the sprint range with normal alpha.
                currentRange = this.sprintSmellRange;
                if (mySmellPrintVisualizer != null)
                {
                    mySmellPrintVisualizer.activeMode = false;
                }
                if (myScentEmitters != null)
                {
                    foreach (ScentParticleEmitter emitter in myScentEmitters)
                    {
                        if (emitter != null)
                        {
                            emitter.maxAlpha = 0;
                        }
                    }
                }
            }
            else
            {
                if (mySmellPrintVisualizer != null)
                {
                    mySmellPrintVisualizer.activeMode = false;
                }
                if (myScentEmitters != null)
                {
                    foreach (ScentParticleEmitter emitter in myScentEmitters)
                    {
                        if (emitter != null)
                        {
                            emitter.maxAlpha = 0;
                        }
                    }
                }
            }

            // Update Shader Graph Smell Range
            if (setPlayerSmellRange != null)
                setPlayerSmellRange(currentRange);

            // Only one transition runs at a time. A new one starts from the current visualRange,
            // so reversing midway does not jump.
            if (adjustSmellCoroutine != null)
                StopCoroutine(adjustSmellCoroutine);
            adjustSmellCoroutine = StartCoroutine(AdjustSmellVariablesOverTime(currentRange, currentScentEffectAlpha, timeToChange));
        }
    }

    /// <summary>
    /// Lerps over transitionTime seconds, then snaps to the exact targets. From 5 to 10 over 1 s,
    /// halfway gives 7.5. A transitionTime of 0 skips the loop and snaps at once.
    /// </summary>
    private IEnumerator AdjustSmellVariablesOverTime(float newSmellRange, float newSmellOpacity, float transitionTime)
    {
        yield return new WaitForEndOfFrame();

        float oldRange = visualRange;
        float oldAlpha = trueScentEffectAlpha;
        float currentTime = 0;
        while (currentTime < transitionTime)
        {
            visualRange = Mathf.Lerp(oldRange, newSmellRange, (currentTime / transitionTime));
            trueScentEffectAlpha = Mathf.Lerp(oldAlpha, newSmellOpacity, (currentTime / transitionTime));

            UpdateSmellVariablesInstantly(visualRange, trueScentEffectAlpha);

            currentTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        visualRange = newSmellRange;
        trueScentEffectAlpha = newSmellOpacity;

        UpdateSmellVariablesInstantly(visualRange, trueScentEffectAlpha);

        yield return new WaitForEndOfFrame();
    }

    private void UpdateSmellVariablesInstantly()
    {
        UpdateSmellVariablesInstantly(visualRange, trueScentEffectAlpha);
    }

    private void UpdateSmellVariablesInstantly(float newSmellRange, float newSmellOpacity)
    {
        visualRange = newSmellRange;
        trueScentEffectAlpha = newSmellOpacity;

        // Only alpha is sent here; the range reaches shaders through PlayerPosition.w in
        // LateUpdate.
        Shader.SetGlobalFloat("ScentAlphaValue", trueScentEffectAlpha);
    }
    #endregion

    #region Scent Detection

    /// <summary>
    /// Lookup scent tag and return corresponding scent object type, if it exists
    /// </summary>
    /// <param name="tag">The tag string for lookup</param>
    /// <returns>The scent object type if it exists, 'None' type otherwise</returns>
    private ScentManager.ScentObjectType GetScentTypeFromTag(string tag)
    {
        // Only "Scent_Rat" maps to a type; every other tag gives None.
        ScentManager.ScentObjectType result = ScentManager.ScentObjectType.None;

        switch (tag)
        {
            // Scent_Rat
            case "Scent_Rat":
                result = ScentManager.ScentObjectType.Rat;
                break;
        }

        return result;
    }

    /// <summary>
    /// Detect a scent object and process
    /// 
    /// Note: you should already be confident the scent object is in range, as this effectively deals with scent orientation and to be added, providing scent info to
    /// the Rat AI handler as a Scent_AI
    /// </summary>
    /// <param name="scentType">The scent type</param>
    public void DetectScent(ScentManager.ScentObjectType scentType, GameObject sourceObject, Vector3 indicatorTargetOrientation)
    {
        if (debug) Debug.Log("Smell.DetectScent(" + scentType.ToString() + ", Gameobject: " + sourceObject.name + ", " + indicatorTargetOrientation.ToString() + ")", this);

        // None and Player_Character scents are ignored entirely.
        switch (scentType)
        {
            case ScentManager.ScentObjectType.None:
                break;
            case ScentManager.ScentObjectType.Player_Character:
                break;
            default:
                // Determine if scent is known
                // (if not, add it)
                bool scentFound = false;
                // Entries match on both type and source object, so the same type from another
                // object gets its own entry.
                foreach (ScentManager.ScentData scentData in myScentData)
                    if (scentData.type == scentType)
                        if (scentData.sourceObject == sourceObject)                       // this specific instance of the scent type
                        {
                            scentFound = true;

                            // check scent detection cooldown

                            if (Time.time > (scentData.lastDetectedTime + scentDetectCooldown))
                            {
                                // Strength is capped at scentStrengthMaximum. With 0.8, +0.3 and a
                                // maximum of 1, it becomes 1.
                                scentData.direction = indicatorTargetOrientation;

                                // Update scent strength
                                scentData.strength = Mathf.Min((scentData.strength + scentStrengthPerDetection), scentStrengthMaximum);

                                // scent indicator updates based on direction and strength changes
                                scentData.updateIndicator = true;

                                // update last detect time
                                scentData.lastDetectedTime = Time.time;
                            }
                        }

                // scent was not found, so add it to the active data and request update
                if (!scentFound)
                {
                    // New entries start at one detection's strength. They stay at the end of the
                    // list until the next SortScentData.
                    ScentManager.ScentData newScentData = new ScentManager.ScentData();
                    newScentData.type = scentType;
                    newScentData.sourceObject = sourceObject;
                    newScentData.strength = scentStrengthPerDetection;
                    newScentData.lastDetectedTime = Time.time;
                    newScentData.direction = indicatorTargetOrientation;
                    newScentData.myScentColor = Singleton<ScentManager>.instance.GetColorForScentByType(scentType);
                    myScentData.Add(newScentData);
                }


                // cleanup null indicators and icons
                myScentIndicators.RemoveAll(item => item == null);
                myScentIndicatorIcons.RemoveAll(item => item == null);

                // Add indicator (if < 5 indicators, have sufficient strength, and is NOT related to the scent of another indicator - i.e. last detect time was within like 1 second
                // note: code excludes updates for existing indicators to simplify logic
                // Note: that if up to 5 valid scent data + indicator objects are present, they'll correspond to the same index in the sense that scent strength
                // is sorted in descending and so is it's corresponding indicator object...
                // (e.g. myScentData[0] for strongest scent will have indicator at myScentIndicators[0])
                if ((activeSmelling) && 
                    (myScentIndicators.Count < maxScentIndicators) && 
                    (myScentIndicators.Count < myScentData.Count) && 
                    (myScentData[myScentIndicators.Count].strength >= minStrengthToShowIndicators) && 
                    ((Time.time - myScentData[myScentIndicators.Count].lastDetectedTime) < indicatorFadeTime))
                {
                    // At most one indicator is added per call: the strongest scent without one, at
                    // index myScentIndicators.Count. This relies on the descending sort, the
                    // strength threshold and detection within indicatorFadeTime.
                    ScentIndicator newIndicator = Instantiate(scentIndicatorPrefab, transform);
                    newIndicator.transform.localPosition = new Vector3(0, 0.5f, 0);
                    newIndicator.transform.localRotation = Quaternion.identity;
                    newIndicator.mySmell = this;
                    // The index links the indicator to its slot in GetScentDataByStrengthPosition.
                    newIndicator.indicatorIndex = myScentIndicators.Count;

                    // Position indicator along bar
                    newIndicator.indicatorBar.transform.localPosition = new Vector3(0, 0, (myScentIndicators.Count + 1) * 0.5f);

                    // somewhat redundantly, we have a list of indicator icon objects in use or not in use...
                    // add indicator icon object based on count
                    if (myScentIndicators.Count > (myScentIndicatorIcons.Count - 1))
                    {
                        // A new icon is created only when there are no more icons than indicators.
                        // With 2 indicators and 2 icons, a third is made.
                        Image newIndicatorIcon = Instantiate(scentIndicatorIconPrefab, scentIndicatorIconParent);
                        newIndicatorIcon.transform.localPosition = new Vector3(0, 0, 0);
                        newIndicatorIcon.transform.localEulerAngles = new Vector3(0, 180, 0);
                        myScentIndicatorIcons.Add(newIndicatorIcon);
                    }
                    newIndicator.scentTypeIcon = myScentIndicatorIcons[myScentIndicatorIcons.Count - 1];

                    // add to list
                    myScentIndicators.Add(newIndicator);
                }

                break;
            }
    }






    /// <summary>
    /// Sort scent data by decreasing scent strength
    /// </summary>
    private void SortScentData()
    {
        // Strongest first. Equal strengths are ordered by hash code instead of being reported as
        // equal.
        myScentData.Sort(delegate(ScentManager.ScentData a, ScentManager.ScentData b)
        {
            if (debug) Debug.Log("Sort " + a.strength + " and " + b.strength);

            // Decrending order
            if (b.strength != a.strength)
                return b.strength.CompareTo(a.strength);
            else
                return b.GetHashCode().CompareTo(a.GetHashCode());        // fallback to unique hashcode, consistent sorting)
        });

        // finally, removed any 0 strength scent data
        myScentData.RemoveAll(item => item.strength <= 0);
    }


    /// <summary>
    /// Get a scent data object at a given position (positions ordered by descending strength, see: SortScentData)
    /// 
    /// Note: There will be NULL values if there are not enough scent objects to fill out all positions - 
    ///       be sure to state check and request various positional values accordingly
    ///       
    /// For future reference, data pooling to ensure "re-usable" use of indicators and scent data objects should optimize memory stuff a bit.
    /// </summary>
    /// <param name="index"></param>
    /// <returns>Null if invalid position, otherwise the scent data for that position</returns>
    public ScentManager.ScentData GetScentDataByStrengthPosition(int index)
    {
        if (myScentData != null)
            if (myScentData.Count > index)
                return myScentData[index];
        
        return null;
    }


    /// <summary>
    /// Return true if the transform is within the current scent range
    /// </summary>
    /// <param name="t">The transform to check</param>
    /// <returns>True if t is within scent range, false otherwise</returns>
    public bool isTransformWithinSmellRange(Transform t)
    {
        // Uses currentRange, which switches at once in AdjustSmell, not the eased visualRange.
        return (Vector3.Distance(transform.position, t.position) <= currentRange);
    }
    #endregion

    private Vector3 smellOffset = new Vector3(0, 0.5f, 0);

    private Coroutine adjustSmellCoroutine;
}
