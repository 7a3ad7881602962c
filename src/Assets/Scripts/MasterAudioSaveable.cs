/*
 * Saves the names of MasterAudio's current and previous mixer snapshots. On load it looks each
 * name up in the current mixer. The current snapshot is changed through ChangeCurrentSnapshot,
 * while the previous one is assigned directly. When a key fails its check, the matching reference
 * is set to null.
 */
using DarkTonic.MasterAudio;
using Triggers;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.Audio;

public class MasterAudioSaveable : Saveable
{


    //used to save data
    public override JSONClass SaveMe() {
        JSONClass saveObject = base.SaveMe();

        try {
            if (MasterAudio.Instance != null) {
                if (MasterAudio.Instance.currentAudioMixerSnapshot != null) {
                    // Only names are stored, so restoring depends on currentAudioMixer containing
                    // a snapshot with the same name.
                    saveObject["CurrentSnapshot"] = MasterAudio.Instance.currentAudioMixerSnapshot.name;
                }

                if (MasterAudio.Instance.previousAudioMixerSnapshot != null) {
                    saveObject["PreviousSnapshot"] = MasterAudio.Instance.previousAudioMixerSnapshot.name;
                }
            }
        }
        catch (System.Exception myException) {
            throw (myException);
        }

        return saveObject;
    }

    //used to load data
    /*
	 * make sure to override this if you want to load specific stuff from the save file
	 * you don't have to read the file you want to load though
	 */
    public override void LoadMe(JSONNode loadedData) {
        //run the parent function
        base.LoadMe(loadedData);

        try {
            if (MasterAudio.Instance != null) {
                if (loadedData["CurrentSnapshot"] != null) {
                    AudioMixerSnapshot snapShot = MasterAudio.Instance.currentAudioMixer.FindSnapshot(loadedData["CurrentSnapshot"].Value);

                    // Skips ChangeCurrentSnapshot when the snapshot found is already the current
                    // one.
                    if (MasterAudio.Instance.currentAudioMixerSnapshot != snapShot)
                        MasterAudio.Instance.ChangeCurrentSnapshot(snapShot, 1f);
                }
                else {
                    // Clears the reference directly, without calling ChangeCurrentSnapshot.
                    MasterAudio.Instance.currentAudioMixerSnapshot = null;
                }

                if (loadedData["PreviousSnapshot"] != null) {
                    // The previous snapshot is assigned without any transition call.
                    MasterAudio.Instance.previousAudioMixerSnapshot = MasterAudio.Instance.currentAudioMixer.FindSnapshot(loadedData["PreviousSnapshot"].Value);
                }
                else {
                    MasterAudio.Instance.previousAudioMixerSnapshot = null;
                }
            }
        }
        catch (System.Exception myException) {
            throw (myException);
        }
    }
}
