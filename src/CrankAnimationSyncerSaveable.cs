/*
 * Saves and restores whether a crank animation syncer runs its animation inverted, and optionally
 * resyncs it right after loading.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class CrankAnimationSyncerSaveable : Saveable {
    public bool syncOnLoad = true;

    public CrankAnimationSyncer myCrankAnimationSyncer;

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();
        try {
            thisData["invdir"] = myCrankAnimationSyncer.invertAnimationDirection == true ? "t" : "f";
        } catch (Exception err) {
            throw err;
        }

        return thisData;
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);

        try {
            // A record without the invdir key leaves the syncer unchanged.
            if (loadedData["invdir"] != null) {
                myCrankAnimationSyncer.invertAnimationDirection = loadedData["invdir"].Value == "t" ? true : false;
                if (syncOnLoad == true) {
                    // With syncOnLoad set, the syncer is finished at once with a zero argument so
                    // the loaded direction applies straight away.
                    myCrankAnimationSyncer.FinishSyncing(0f);
                }
            }
        } catch (Exception err) {
            throw err;
        }
    }
}
