/*
 * On activation, writes newValue to the persistent flag flagKey through the LevelManager
 * singleton.
 */
using UnityEngine;

public class SetPersistentFlag : Activatable
{
    public string flagKey;
    public int newValue;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetPersistentFlag.VirtualActivate()", this);

        Singleton<LevelManager>.instance.SetPersistentFlag(flagKey, newValue);
    }
}
