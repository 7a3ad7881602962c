/*
 * On activation, loads the named scene through ScreenFade, skipping the load when the name is an
 * empty string.
 */
using UnityEngine;

public class LoadSceneActivatable : Activatable
{
    public string SceneToLoad;
    
    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("Activatable.VirtualActivate()", this);
        }

        if (SceneToLoad != "")
        {
            ScreenFade.LoadLevel(SceneToLoad);
        }
    }
}
