/*
 * Turns repeated activations into a level that drives a Timeline and can move an object between
 * two bounds. VirtualActivate only flags a press, and Update samples that flag every
 * timeBetweenButtonMash seconds, raising or lowering currentActivationLevel by gainPerMash.
 * effectiveActivationLevel then follows that target at up to one unit per second. In normal mode
 * the followed level is the director time; in crank mode a separate looping value is advanced
 * instead. The moved object rises while the followed level is above 0.5 and sinks below it, and
 * PauseManager events suspend both input and Update.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections.Generic;
using System;

public class ActivateOnButtonMash : Activatable
{

    /// <summary>
    /// Collects frame time until it passes timeBetweenButtonMash, then resets to zero at the next
    /// sample.
    /// </summary>
    public float timeSinceLastCheck;

    public float timeBetweenButtonMash = 0.1f;

    /// <summary>
    /// Set by VirtualActivate and cleared after each sample, so several presses within one interval
    /// count as a single gain.
    /// </summary>
    public bool buttonPressedSinceLastCheck;

    public float gainPerMash = 0.1f;

    public float timelineMaxTime = 1f;

    /// <summary>
    /// Target level, held in 0..1 at each sample; 0.5 is neutral for height motion.
    /// </summary>
    public float currentActivationLevel;

    /// <summary>
    /// Follows currentActivationLevel by at most Time.deltaTime per frame, so going from 0 to 1
    /// takes about one second.
    /// </summary>
    public float effectiveActivationLevel;

    /// <summary>
    /// Director time in crank mode; wrapped by one unit so it loops.
    /// </summary>
    public float crankActivationLevel;

    /// <summary>
    /// Replaced in Start by the distance between startLocation and endLocation when both are set.
    /// </summary>
    public float maxHeight;

    public float currentHeight;

    public float minHeight;

    public float speed = 10f;

    private float deltaSpeed;

    /// <summary>
    /// Starts at -1 so the first Update copies speed into it.
    /// </summary>
    private float setSpeed = -1;

    /// <summary>
    /// Taken from objectToMove in Start; only its y is overwritten when no start and end locations
    /// are set.
    /// </summary>
    public Vector3 objectPosition = Vector3.negativeInfinity;

    public Transform objectToMove;

    public Transform startLocation;

    public Transform endLocation;

    public PlayableDirector myDirector;

    public TimelineAsset myTimeline;

    [Tooltip("Unity currently returns tracks + 1, with the first track being an invisible track. So, the track at index 1 wil be the first track in the timeline.")]
    public List<bool> overrideTrackWithInput;

    /// <summary>
    /// When true, reaching maxHeight sets platformFrozen, which stops all further Update work.
    /// </summary>
    public bool freezePlatformAtTop;

    public bool platformFrozen;

    public bool crankButtonMash;

    public bool pauseInteraction;

    /// <summary>
    /// Paired with the removal in OnDisable so the handler is not called after this component is
    /// disabled.
    /// </summary>
    protected override void OnEnable()
    {
        PauseManager.pauseEvent += Paused;
    }

    protected override void OnDisable()
    {
        PauseManager.pauseEvent -= Paused;
    }

    private void Paused(bool paused)
    {
        pauseInteraction = paused;
    }

    /// <summary>
    /// Fills only empty fields: the director from this GameObject, then the timeline from that
    /// director's playable asset.
    /// </summary>
    public void OnValidate()
    {
        if (myDirector == null)
        {
            myDirector = GetComponent<PlayableDirector>();
        }

        if (myTimeline == null && myDirector != null) 
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }
    }
    /// <summary>
    /// The timeline is re-read from the director here even when one was assigned.
    /// </summary>
    protected void Start()
    {
        if (myDirector != null) 
        {
            myTimeline = (TimelineAsset)myDirector.playableAsset;
        }
        

        if (objectToMove != null)
        {
            objectPosition = objectToMove.position;
        }

        if (startLocation != null && endLocation != null)
        {
            maxHeight = Vector3.Distance(startLocation.position, endLocation.position);
        }
    }

    /// <summary>
    /// Resizes overrideTrackWithInput to outputTrackCount, padding with false or trimming from the
    /// end.
    /// </summary>
    [ContextMenu("Size the override Track List")]
    protected void SizeTrackList()
    {
        if (myTimeline != null)
        {
            if (debug)
            {
                Debug.Log("Timeline is not null", this);
            }
            if (overrideTrackWithInput == null)
            {
                if (debug)
                {
                    Debug.Log("list is null, making a new one", this);
                }
                // The argument sets capacity only, so the new list starts with Count 0; running
                // the menu item again pads it.
                overrideTrackWithInput = new List<bool>(myTimeline.outputTrackCount);
            }
            else
            {
                if (debug)
                {
                    Debug.Log("list is not null, change size", this);
                }
                int targetSize = myTimeline.outputTrackCount;

                if (targetSize != overrideTrackWithInput.Count)
                {
                    if (debug)
                    {
                        Debug.Log("change list size to: " + targetSize, this);
                    }

                    while (overrideTrackWithInput.Count < targetSize)
                    {
                        overrideTrackWithInput.Add(false);
                    }

                    while (overrideTrackWithInput.Count > targetSize)
                    {
                        overrideTrackWithInput.RemoveAt(overrideTrackWithInput.Count - 1);
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Timeline IS null", this);
        }
        
    }




    void Update() 
    { 
        if (!platformFrozen && !pauseInteraction)
        {
            // At either height bound the target returns to neutral 0.5, so motion stops until
            // input pushes it again.
            if (currentHeight == minHeight || currentHeight == maxHeight)
            {
                currentActivationLevel = 0.5f;
            }

            if (setSpeed != speed)
            {
                setSpeed = speed;
            }
            deltaSpeed = setSpeed * Time.deltaTime;
            // With 0.1 seconds at 60 fps, a sample happens roughly every seventh frame.
            if (timeSinceLastCheck > timeBetweenButtonMash)
            {
                timeSinceLastCheck = 0f;
                if (buttonPressedSinceLastCheck)
                {
                    if (currentActivationLevel < 1)
                    {
                        currentActivationLevel += gainPerMash;
                    }
                }
                else
                {
                    if (currentActivationLevel > 0)
                    {
                        currentActivationLevel -= gainPerMash;
                    }
                }

                // Float steps can overshoot the bounds, so the level is clamped here.
                if (currentActivationLevel >= 1)
                {
                    currentActivationLevel = 1;
                }
                else if (currentActivationLevel <= 0)
                {
                    currentActivationLevel = 0;
                    // Reaching zero also rewinds the director to its start.
                    myDirector.time = 0f;
                }


                buttonPressedSinceLastCheck = false;
            }
            else
            {
                timeSinceLastCheck += Time.deltaTime;
            }

            // Steps by Time.deltaTime toward the target and snaps once within one step, so it does
            // not oscillate around it.
            if (currentActivationLevel > effectiveActivationLevel + Time.deltaTime)
            {
                effectiveActivationLevel += Time.deltaTime;
            }
            else if (currentActivationLevel < effectiveActivationLevel - Time.deltaTime)
            {
                effectiveActivationLevel -= Time.deltaTime;
            }
            else
            {
                effectiveActivationLevel = currentActivationLevel;
            }

            if (!crankButtonMash)
            {
                myDirector.time = effectiveActivationLevel;
                myDirector.Evaluate();
            }

            if (objectToMove != null)
            {
                // Centred on 0.5: with effective 0.8, speed 10 and a 0.02 s frame, height rises
                // 10*0.02*0.3 = 0.06.
                float deltaPositionMultiplier = effectiveActivationLevel;
                deltaPositionMultiplier -= 0.5f;
                float rateHeight = deltaSpeed * deltaPositionMultiplier;

                currentHeight += rateHeight;
                currentHeight = Mathf.Clamp(currentHeight, minHeight, maxHeight);
                UpdateObjectPosition();
                if (currentHeight >= maxHeight)
                {
                    if (freezePlatformAtTop)
                    {
                        platformFrozen = true;
                    }
                }
            }

            if (crankButtonMash)
            {
                // Above 0.5 the crank advances at (level-0.5)/0.5 per second, so 0.75 gives 0.5;
                // below 0.5 it rewinds at level/0.5, so 0.25 gives 0.5.
                if (currentActivationLevel > 0.5)
                {
                    
                    if (currentHeight < maxHeight)
                    {
                        crankActivationLevel += Time.deltaTime * ((currentActivationLevel - 0.5f) / 0.5f);
                    }

                }
                else if (currentActivationLevel < 0.5 && currentHeight > minHeight)
                {
                    crankActivationLevel -= Time.deltaTime * (currentActivationLevel / 0.5f);
                }

                // Wraps by one unit in either direction so the timeline loops like a turning
                // crank.
                if (crankActivationLevel > 1f)
                {
                    crankActivationLevel--;
                }
                if (crankActivationLevel < 0f)
                {
                    crankActivationLevel++;
                }

                myDirector.time = crankActivationLevel;
                myDirector.Evaluate();
            }
        }
    }

    /// <summary>
    /// Ignored while paused; otherwise runs the base activation and flags a press for the next
    /// sample.
    /// </summary>
    protected override void VirtualActivate()
    {
        if (!pauseInteraction)
        {
            base.VirtualActivate();
            buttonPressedSinceLastCheck = true;
        }
    }


    /// <summary>
    /// With both locations set, interpolates by currentHeight/maxHeight; otherwise writes
    /// currentHeight as the world y of the position captured in Start.
    /// </summary>
    public void UpdateObjectPosition()
    {
        if (startLocation != null && endLocation != null)
        {
            objectToMove.position = Vector3.Lerp(startLocation.position, endLocation.position, currentHeight / maxHeight);
            return;
        }

        objectPosition.y = currentHeight;
        objectToMove.position = objectPosition;
    }
}
