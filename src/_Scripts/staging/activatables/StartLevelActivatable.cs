/*
 * Tells the level manager to start the level when activated.
 */
using UnityEngine;

public class StartLevelActivatable : Activatable
{
    protected override void VirtualActivate()
    {
        Singleton<LevelManager>.instance.LevelStart();
    }
}
