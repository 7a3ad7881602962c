/*
 * Serializable data holders for dialog audio, subtitles and scene character names, plus a
 * participant wrapper around a character Transform. The participant caches the CharacterAnimation
 * and Base_Sense_AI components of its transform. It looks them up again when the transform
 * changes, and again on each talking or rotation call while they are unresolved. It routes dialog
 * effects to these components: talking flags, temporary rotation overrides that pause navigation,
 * and switching between talking and walking. Static helpers convert between lists of transforms
 * and lists of participants.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogAudioData
{
    public AudioClip audioClip;
    public float waitTime;
    public float volume;

    /// <summary>
    /// Defaults are no clip, zero wait and a full volume of 1.
    /// </summary>
    public DialogAudioData()
    {
        this.audioClip = null;
        this.waitTime = 0f;
        this.volume = 1f;
    }


}

[System.Serializable]
public class SubtitleAudioData
{
    public AudioClip audioClip;
    public string subtitleText;
    public float waitTime;
    public float volume;

    public SubtitleAudioData()
    {
        this.audioClip = null;
        this.subtitleText = "";
        this.waitTime = 0f;
        this.volume = 1f;
    }

   
}


[System.Serializable]
public class SceneCharacterAssociations
{
    public string name;
    public Transform transform;
}


[System.Serializable]
internal class CDialogParticipant
{
    [SerializeField]
    private Transform _transform;

    private CharacterAnimation _characterAnimation;
    private Base_Sense_AI _baseSenseAI;

    //If all references can be found, will not attempt 
    private bool _parsed = false;

    public CDialogParticipant()
    {
    }

    public CDialogParticipant(Transform newTransform)
    {
        this.transform = newTransform;
    }

    public Transform transform
    {
        get
        {
            return _transform;
        }
        set
        {
            // Only a changed reference triggers a re-parse, so assigning the same transform keeps
            // the cached components.
            if (value != _transform)
            {
                _transform = value;
                ParseReferences();
            }
        }
    }

    public bool parsed
    {
        get
        {
            return _parsed;
        }
    }

    [ContextMenu("Parse References")]
    public void ParseReferences()
    {
        if (_transform != null)
        {
            _parsed = _transform.TryGetComponent(out _characterAnimation);
            // _parsed becomes true if either component was found. The call comes before the OR so
            // it always runs and assigns _baseSenseAI.
            _parsed = _transform.TryGetComponent(out _baseSenseAI)|| _parsed;
        }
    }

    public void UpdateTalkingState(bool newState)
    {
        if(!_parsed)
        {
            ParseReferences();

            
        }

        // Inactive characters are skipped as well, and they log the same warning as a missing
        // animation component.
        if(_characterAnimation != null && _characterAnimation.gameObject.activeInHierarchy)
        {
            _characterAnimation.UpdateTalkingBool(newState);
        }
        else
        {

            Debug.LogWarning("No Character Animation Script, will not trigger dialog.", this._transform);
        }


    }

    public void NewRotation(Vector3 targetRot, C_OverrideRotation.RotationalMode rotMode, Object caller)
    {
        if (!_parsed)
        {
            ParseReferences();
        }

        // Characters flagged ignoreDialogTurning, or inactive ones, keep their own rotation and
        // navigation.
        if (_characterAnimation != null && !_characterAnimation.ignoreDialogTurning && _characterAnimation.gameObject.activeInHierarchy)
        {
            if(_baseSenseAI != null)
            {
                // Navigation is switched off with (false, false) while the override holds, and
                // EndRotation passes (true, true) to restore it.
                _baseSenseAI.ExternalNavMeshBools(false, false);
            }

            _characterAnimation.NewTemporaryRotationTarget(targetRot, rotMode, caller);
        }
    }

    public void EndRotation(Object caller)
    {
        if (!_parsed)
        {
            ParseReferences();
        }

        if(_characterAnimation != null && !_characterAnimation.ignoreDialogTurning && _characterAnimation.gameObject.activeInHierarchy)

        {
            if(_baseSenseAI != null)
            {
                _baseSenseAI.ExternalNavMeshBools(true, true);
            }
            _characterAnimation.EndRotationalOverride(caller);
        }

    }

    public void UpdateConversationState(bool isInConversation)
    {
        // Unlike the other methods, this one does not parse on demand, so nothing happens if
        // references were never resolved.
        if(parsed)
        {
            if (isInConversation)
            {
                if (_characterAnimation != null)
                {
                    _characterAnimation.BeginTalking();
                }
            }
            else
            {
                if(_characterAnimation != null)
                {
                    _characterAnimation.BeginWalking();
                }
            }
        }
    }

    /// <summary>
    /// A null input yields an empty list. Each non-null transform is parsed when its participant is
    /// constructed.
    /// </summary>
    public static List<CDialogParticipant> ParticipantList(List<Transform> newList)
    {
        List<CDialogParticipant> returnValue = new List<CDialogParticipant>();

        if(newList != null)
        {
            for (int i = 0; i < newList.Count; i++)
            {
                returnValue.Add(new CDialogParticipant(newList[i]));
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Order is kept, and a null input gives an empty list.
    /// </summary>
    public static List<Transform> TransformList(List<CDialogParticipant> newList)
    {
        List<Transform> returnValue = new List<Transform>();

        if (newList != null)
        {
            for(int i = 0; i < newList.Count; i++)
            {
                returnValue.Add(newList[i].transform);
            }
        }

        return returnValue;
    }
}
