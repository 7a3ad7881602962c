/*
 * When activated, tells the SaveManager to clear its stored checkpoint.
 */
using UnityEngine;

public class ClearCheckpointActivatable : Activatable {
    protected override void VirtualActivate() {
        if (debug) Debug.Log("ClearCheckpointActivatable.VirtualActivate()", this);

        Singleton<SaveManager>.instance.ClearCheckpoint();
    }
}
