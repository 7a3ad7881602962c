/*
 * Writes an integer level flag through the LevelManager singleton when activated.
 */
using UnityEngine;

public class SetLevelFlag : Activatable
{
    public enum SetMethod
    {
        Set,
        AddTo
    }

    /// <summary>
    /// The key used by both the Set call and the AddTo call.
    /// </summary>
    public string flagKey;
    public SetMethod setFlagMethod;
    public int newValue;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetLevelFlag.Activate()", this);

        switch (setFlagMethod)
        {
            case SetMethod.Set:
                Singleton<LevelManager>.instance.SetLevelFlag(flagKey, newValue);
                break;
            case SetMethod.AddTo:
                // AddTo hands newValue to ModifyLevelFlag rather than setting it directly.
                Singleton<LevelManager>.instance.ModifyLevelFlag(flagKey, newValue);
                break;
        }
    }
}
