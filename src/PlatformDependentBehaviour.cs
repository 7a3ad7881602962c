/*
 * On Start, and only then, enables the listed behaviours when the running platform matches any
 * entry in myPlatforms, or when running in the editor with alsoInEditor set, and disables them
 * otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformDependentBehaviour : MonoBehaviour
{
    public enum Platforms
    {
        Standalone,
        XboxOne,
        Playstation4
    }

    public bool alsoInEditor;
    public List<Platforms> myPlatforms;
    public List<Behaviour> myBehaviours;

    void Start()
    {
        SetState((alsoInEditor && Application.isEditor) || myPlatforms.Exists(IsCurrentPlatform));
    }

    private bool IsCurrentPlatform(Platforms platform)
    {
        switch (platform)
        {
            case Platforms.XboxOne:
                return Application.platform == RuntimePlatform.XboxOne;
            case Platforms.Playstation4:
                return Application.platform == RuntimePlatform.PS4;
            default:
                // Standalone covers the Windows, macOS and Linux players. The editor matches none
                // of these.
                return Application.platform == RuntimePlatform.WindowsPlayer
                    || Application.platform == RuntimePlatform.OSXPlayer
                    || Application.platform == RuntimePlatform.LinuxPlayer;
        }
    }
    
    void SetState(bool newState)
    {
        foreach(Behaviour targetBehaviour in myBehaviours)
        {
            targetBehaviour.enabled = newState;
        }
    }
}
