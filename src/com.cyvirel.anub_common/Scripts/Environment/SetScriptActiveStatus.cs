/*
 * Enables, disables or toggles each listed component when activated, after playing an optional
 * sound group at this object's position. It follows the same Type rules as SetObjectActiveStatus.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class SetScriptActiveStatus : Activatable
{
    public SetObjectActiveStatus.Type myType;

    public List<Component> myComponents;

    [MasterAudio.SoundGroup]
    public string genericSound;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        
        if (debug)
            Debug.Log("SetObjectActiveStatus.Activate()", this);

        if (genericSound != "")
        {
            MasterAudio.PlaySound3DAtTransformAndForget(genericSound, transform);
        }
            
        // foreach casts each Component to MonoBehaviour, so every non-null entry must be a
        // MonoBehaviour or the cast throws; null entries pass the cast and are skipped below.
        foreach (MonoBehaviour go in myComponents)
        {
            if (go != null)
            {
                switch (myType)
                {
                    case SetObjectActiveStatus.Type.Toggle:
                        // Toggle flips each component from its own state.
                        go.enabled = !go.enabled;
                        break;
                    case SetObjectActiveStatus.Type.SetActive:
                        go.enabled = true;
                        break;
                    case SetObjectActiveStatus.Type.SetInactive:
                        go.enabled = false;
                        break;
                }
            }
            else if (debug)
            {
                Debug.LogWarning("SetObjectActiveStatus encountered a null entry in it's object list!", this);
            }
        }
    }
}
