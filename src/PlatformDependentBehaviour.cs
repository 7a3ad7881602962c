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
        SetState(myPlatforms.Contains(Platforms.Standalone));
    }
    
    void SetState(bool newState)
    {
        foreach(Behaviour targetBehaviour in myBehaviours)
        {
            targetBehaviour.enabled = newState;
        }
    }
}
