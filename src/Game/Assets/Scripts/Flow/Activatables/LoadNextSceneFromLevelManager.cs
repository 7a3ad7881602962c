/*
 * On activation, asks the level manager to load the next scene.
 */
using UnityEngine;

public class LoadNextSceneFromLevelManager : Activatable
{
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("Load The Next Scene");
        }
        LevelManager.instance.LoadNextScene();
    }
}
