/*
 * Steps through an ordered list of steps, one step per activation, firing that step's activatables
 * and optionally wrapping around a set number of times. Evaluate advances currentStep and hands
 * the new index to TryActivateStep. A passthrough step immediately evaluates again, so a chain of
 * passthrough steps runs within one activation. A locked step halts advancement until UnlockStep
 * clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivatableSequence : Activatable
{

    [System.Serializable]
    public class ActivatableSequenceStep
    {
        public string name = "Sequence Step";
        public List<Activatable> stepActivatables;
        public bool passthrough;
        public bool activateWhenPassed;
        public bool locked;
    }

    public List<ActivatableSequenceStep> sequenceSteps = new List<ActivatableSequenceStep>();

    [Header("Sequence Info")]

    [Tooltip("=0: don't loop\n>0: loop X times\n<0: loop ∞ times")]
    public int numLoops;

    [ShowOnly]
    public int currentStep;

    private void OnValidate()
    {
        if(!Application.isPlaying)
        {
            // Resetting to -1 outside play mode makes the first Evaluate land on step 0.
            currentStep = -1;
        }
    }

    protected void Start() 
    {
    }

    protected override void VirtualActivate()
    {
        Evaluate();
    }

    public void Evaluate()
    {

        if(debug)
            Debug.Log("ActivatableSequence.Evaluate()");
        // Advances only when steps exist, looping is on or a next step remains, and the next step
        // (wrapped) is unlocked; e.g. with 3 steps, currentStep 2 and numLoops 1, index 0 is
        // checked, currentStep wraps to 0 and numLoops drops to 0, so the next time the last step
        // is reached the sequence stays there.
        if(sequenceSteps.Count > 0 && (numLoops != 0 || currentStep + 1 < sequenceSteps.Count) && !sequenceSteps[(currentStep + 1) % sequenceSteps.Count].locked)
        {
            currentStep++;
            if(numLoops != 0 && currentStep >= sequenceSteps.Count)
            {
                currentStep %= sequenceSteps.Count;

                if(numLoops > 0)
                {
                    // A negative numLoops is never decremented, which keeps the sequence looping
                    // forever.
                    numLoops --;
                }
            }

            TryActivateStep(currentStep);

            if(sequenceSteps[currentStep].passthrough)
            {
                Evaluate();
            }
        }
    }

    public void TryActivateStep(int stepIDX)
    {
        if(debug)
            Debug.Log($"ActivatableSequence.TryActivateStep(stepIDX: {stepIDX})");

        if(0 <= stepIDX && stepIDX < sequenceSteps.Count && !sequenceSteps[stepIDX].locked)
        {
            ActivatableSequenceStep nextStep = GetNextStep(stepIDX);

            // A passthrough step fires its own activatables only when activateWhenPassed is set,
            // or when the chain stops here because no next step exists or the next one is locked.
            if(!sequenceSteps[stepIDX].passthrough || sequenceSteps[stepIDX].activateWhenPassed || nextStep == null || nextStep.locked)
            {
                if(debug)
                    Debug.Log($"Step {stepIDX} successfully activated.");

                foreach(Activatable activatable in sequenceSteps[stepIDX].stepActivatables)
                {
                    activatable.Activate();
                }
            }
        }
    }

    public void UnlockStep(int stepIDX)
    {
        if(0 <= stepIDX && stepIDX < sequenceSteps.Count)
        {
            sequenceSteps[stepIDX].locked = false;
        }
    }

    public void LockStep(int stepIDX)
    {
        if(0 <= stepIDX && stepIDX < sequenceSteps.Count)
        {
            sequenceSteps[stepIDX].locked = true;
        }
    }

    ActivatableSequenceStep GetNextStep(int idx)
    {
        int nextIDX = idx + 1;
        if(nextIDX >= sequenceSteps.Count)
        {
            if(numLoops != 0)
            {
                nextIDX %= sequenceSteps.Count;
            }
            else
            {
                return null;
            }
        }

        return sequenceSteps[nextIDX];
    }
}
