/*
 * On activation, unlocks the chosen achievement through the achievement manager, which also
 * reports it to Steam when initialized.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;


public class ActivatableAchievement : Activatable
{
    public Achievement.Type myAchievement;
    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        Singleton<AchievementManager>.instance.SetAchievementStatus(myAchievement, true);
    }
}
