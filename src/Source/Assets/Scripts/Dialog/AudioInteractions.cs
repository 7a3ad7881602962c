using System;
using UnityEngine;

// One line of a PlayDialogList: who says it, the sound group it plays and how the speaker animates.
[Serializable]
public class AudioInteractions
{
    public enum AnimationType
    {
        None,
        Talk,
        Laugh,
        Read
    }

    public GameObject speaker;
    public string audioGroup;
    public AnimationType animationType;
}
