/*
 * Reapplies its achievement step whenever the save system raises a checkpoint reset, subscribing
 * only while enabled.
 */
using UnityEngine;

public class ActivateAchievementStepOnCheckpointLoad : ActivateAchievementStep
{
    protected override void OnEnable()
    {
        SaveManager.checkPointReset += SaveManager_checkPointReset;
    }
    protected override void OnDisable()
    {
        SaveManager.checkPointReset -= SaveManager_checkPointReset;
    }

    private void SaveManager_checkPointReset()
    {
        VirtualActivate();
    }
}
