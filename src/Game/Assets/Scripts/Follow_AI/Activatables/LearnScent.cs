/*
 * Links a scent object to an Interactable. Activation teaches the scent, and progression is
 * recorded unless disabled. The interactable's numInteractions is set to 0 once the scent is
 * known, which is checked when the scent manager finishes initialising, whenever the scentLearned
 * event fires and on checkpoint resets. A checkpoint reset sets it back to 1 if the scent is still
 * unknown.
 */
using UnityEngine;

public class LearnScent : Activatable
{
    public ScentObject myScentObject;
    public Interactable myInteractable;
    public bool ignoreOtherLearns = false;
    public bool dontCountAsProgress = false;

    /// <summary>
    /// Registration happens in Start, not OnEnable, so the scentLearned subscription is made only
    /// once and only if the scent manager is already initialised at that moment.
    /// </summary>
    private void Start()
    {
        if (!ignoreOtherLearns && ScentManager.instance_Initialised)
        {
            ScentManager.scentLearned += ScentManager_scentLearned;
        }

        if (!dontCountAsProgress && myScentObject != null)
        {
            // Registers the scent as learnable progress once per Start.
            ProgressionManager.instance.RegisterLearnableScent(myScentObject.myType);
        }
    }

    protected override void OnEnable()
    {
        // Runs ProcessLearnedScents once the scent manager is ready, which covers scents already
        // learned before this object loaded. base.OnEnable is not called.
        ScentManager.WhenInitialized(ProcessLearnedScents);
        SaveManager.checkPointReset += SaveManagerOnCheckPointReset;
    }

    protected override void OnDisable()
    {
        // Unsubscribing a handler that was never added has no effect in C#, so this is harmless
        // when Start skipped the subscription.
        if (!ignoreOtherLearns)
        {
            ScentManager.scentLearned -= ScentManager_scentLearned;
        }
        SaveManager.checkPointReset -= SaveManagerOnCheckPointReset;
        
    }
    
    /// <summary>
    /// Reacts only when the learned scent matches this object's type.
    /// </summary>
    void ScentManager_scentLearned(ScentManager.ScentObjectType scentLearned)
    {
        if (myInteractable != null && myScentObject != null)
        {
            if (scentLearned == myScentObject.myType)
            {
                myInteractable.numInteractions = 0;
            }
        }
    }

    private void SaveManagerOnCheckPointReset()
    {
        if (myInteractable != null && myScentObject != null)
        {
            // Known gives 0 and unknown gives 1; for example, after a reset to a checkpoint taken
            // before learning, the count returns to 1.
            myInteractable.numInteractions = ScentManager.instance.ScentKnown(myScentObject.myType) ? 0 : 1;
        }
    }

    void ProcessLearnedScents()
    {
        if (debug)
        {
            Debug.Log("Checking " + name + " for scent");
        }
        
        if (myInteractable == null)
        {
            // Falls back to an Interactable on the same GameObject when none is assigned.
            myInteractable = GetComponent(typeof(Interactable)) as Interactable;
        }

        if (myInteractable != null && myScentObject != null && !ignoreOtherLearns)
        {
            if (debug)
            {
                Debug.Log("LearnScent checking if scent of type '"+ myScentObject.myType.ToString()+"' is learned: "+ ScentManager.instance.ScentKnown(myScentObject.myType), this);
            }
            if (ScentManager.instance.ScentKnown(myScentObject.myType))
            {
                myInteractable.numInteractions = 0;
            }
        }
    }

    /// <summary>
    /// Does not call base.VirtualActivate. ScentManager.LearnScent raises the same scentLearned
    /// event this class listens to.
    /// </summary>
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("LearnScent.VirtualActivate()", this);
        }

        if (myScentObject != null)
        {
            ScentManager.instance.LearnScent(myScentObject.myType);
            
            if (!dontCountAsProgress)
            {
                ProgressionManager.instance.ScentLearned(myScentObject.myType);
            }
        }
    }
}
