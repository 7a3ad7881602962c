/*
 * Tells the level manager that the level is complete when activated.
 */
using UnityEngine;

public class CompleteLevelActivatable : Activatable
{
    protected override void VirtualActivate()
    {
        Singleton<LevelManager>.instance.LevelComplete();
    }
}
