/*
 * Activate reverts the journal and then reloads the last checkpoint, choosing the soft or the
 * regular checkpoint pair by softLoad.
 */
using UnityEngine;

public class LoadCheckpoint : MonoBehaviour {
    public bool softLoad;

    public void Activate () {
        if (!softLoad) {
            Debug.Log("CHECKPOINT: ", gameObject);
            // The journal is reverted before the save manager loads, in both branches.
            Singleton<JournalManager>.instance.RevertToLastCheckPoint();
            Singleton<SaveManager>.instance.LoadLastCheckpoint();
        } else {
            Debug.Log("CHECKPOINT: ", gameObject);
            Singleton<JournalManager>.instance.RevertToLastSoftCheckPoint();
            Singleton<SaveManager>.instance.LoadLastSoftCheckpoint();
        }
	}
}
