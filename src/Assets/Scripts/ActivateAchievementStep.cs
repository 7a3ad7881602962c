/*
 * On activation, sets one step of a multi-step achievement to newValue, choosing the step by name
 * when stepName is set and by index otherwise; the target-based subclass first copies newValue
 * from the target's active state.
 */
using UnityEngine;

public class ActivateAchievementStep : Activatable
{
    public MultiStepAchievement myMultiStepAchievement;
    public int stepIndex;
    public string stepName;
    public bool newValue;
    public bool registerIndexOnStart;

    public void Start()
    {
        // With registerIndexOnStart set, stepIndex is overwritten by the index RegisterNewStep
        // returns, so an Inspector value is discarded.
        if (registerIndexOnStart && myMultiStepAchievement != null)
            stepIndex = myMultiStepAchievement.RegisterNewStep();
    }

    public void UpdateToTrue()
    {
        newValue = true;
        VirtualActivate();
    }

    public void UpdateToFalse()
    {
        newValue = false;
        VirtualActivate();
    }

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        if(myMultiStepAchievement != null)
        {
            if (!string.IsNullOrEmpty(stepName))
                myMultiStepAchievement.UpdateStepByName(stepName, newValue);
            else
                myMultiStepAchievement.UpdateStepByIndex(stepIndex, newValue);
        }
    }
}




public class ActivateAchievementStepBasedOnTarget : ActivateAchievementStep
{
    public GameObject target;

    protected override void VirtualActivate()
    {
        // Without a target, newValue keeps its previous value.
        if(target != null)
            newValue = target.activeInHierarchy;
        base.VirtualActivate();

    }
}
