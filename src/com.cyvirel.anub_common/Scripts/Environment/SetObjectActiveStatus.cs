/*
 * Activates, deactivates or toggles each GameObject in a list when activated, after first playing
 * an optional sound group at this object's position. Other activatables reuse its Type enum, and a
 * subclass calls this VirtualActivate after it moves the objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class SetObjectActiveStatus : Activatable
{
    public enum Type
    {
        Toggle,
        SetActive,
        SetInactive
    };

    public Type myType;

    public List<GameObject> myGameObjects;

    [MasterAudio.SoundGroup]
    public string genericSound;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetObjectActiveStatus.VirtualActivate()", this);

        // The sound plays once per activation, before any object changes.
        if (genericSound != "")
        {
            MasterAudio.PlaySound3DAtTransformAndForget(genericSound, transform);
        }
            
        foreach (GameObject go in myGameObjects)
        {
            if (go != null)
            {
                switch (myType)
                {
                    case Type.Toggle:
                        // Toggle uses activeSelf, so an object under an inactive parent still
                        // flips its own flag.
                        go.SetActive(!go.activeSelf);
                        break;
                    case Type.SetActive:
                        go.SetActive(true);
                        break;
                    case Type.SetInactive:
                        go.SetActive(false);
                        break;
                }

                if (debug)
                {
                    // Reports activeSelf after the change, not whether the object is active in the
                    // hierarchy.
                    Debug.Log(string.Format("SetObjectActiveStatus set object {0}'s active state to {1}", go.name, go.activeSelf), this);
                }
            }
            else if (debug)
            {
                Debug.LogWarning("SetObjectActiveStatus encountered a null entry in it's object list!", this);
            }
        }
    }
}
