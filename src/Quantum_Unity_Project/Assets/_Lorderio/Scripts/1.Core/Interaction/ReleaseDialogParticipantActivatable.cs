/*
 * Runs base activation, then asks the dialog manager to release the serialized participant
 * transform from speaking.
 */
using UnityEngine;

public class ReleaseDialogParticipantActivatable : Activatable
{
    [SerializeField]
    Transform participantToRelease;

    public override void Activate()
    {
        base.Activate();

        Singleton<DialogManager>.instance.ReleaseSpeakingParticipant(participantToRelease);
    }
}
