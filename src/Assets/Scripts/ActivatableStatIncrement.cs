/*
 * On activation, adds a configured increment to one tracked stat through the achievement manager.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActivatableStatIncrement : Activatable
{
    public TrackedStat.Stat myStat;
    public TrackedStat.StatType statType;
    public float floatIncrement;
    public int intIncrement;
    protected override void VirtualActivate()
    {
        base.VirtualActivate();

        // statType picks which increment and overload is used; the manager ignores a mismatch with
        // the stat's own type and clamps the sum between zero and the stat's maximum.
        if (statType == TrackedStat.StatType.Float)
            Singleton<AchievementManager>.instance.IncrementStatValue(myStat, floatIncrement);
        else if (statType == TrackedStat.StatType.Int)
            Singleton<AchievementManager>.instance.IncrementStatValue(myStat, intIncrement);
    }
}
