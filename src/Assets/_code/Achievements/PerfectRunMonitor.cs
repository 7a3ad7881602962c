/*
 * When activated, picks between two lists of Activatables: the success list if the run begun by
 * StartRun has not failed, otherwise the failure list. A run fails through FailRun or, when the
 * SeenByRat flag is set, whenever any rat raises its playerSeen event.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerfectRunMonitor : Activatable {
    [System.Flags]
    public enum FailEvents { SeenByRat = 1 };
    public FailEvents failEvents;

    /// <summary>
    /// Starts false, so activating before StartRun picks the failure list.
    /// </summary>
    bool perfectRun = false;
    public List<Activatable> successActivatables;
    public List<Activatable> failureActivatables;

    protected override void OnEnable() {
        base.OnEnable();
        if ( ( failEvents & FailEvents.SeenByRat ) != 0 ) {
            Rat_AI.playerSeen += Rat_AI_playerSeen;
        }
    }


    protected override void OnDisable() {
        base.OnDisable();
        if ( ( failEvents & FailEvents.SeenByRat ) != 0 ) {
            Rat_AI.playerSeen -= Rat_AI_playerSeen;
        }
    }

    void Rat_AI_playerSeen(Rat_AI rat) {
        perfectRun = false;
    }


    protected override void VirtualActivate() {
        if ( debug ) {
            Debug.Log( "PlayerPerfectRunAchievmentMonitor.VirtualActivate()", this );
        }
        ActivateList( perfectRun ? successActivatables : failureActivatables );
    }

    private void ActivateList( List<Activatable> list ) {
        foreach ( var item in list ) {
            // Null entries in either list are skipped.
            if ( item != null ) {
                item.Activate();
            }
        }
    }

    public void StartRun() {
        perfectRun = true;
    }

    public void FailRun() {
        perfectRun = false;
    }
}
