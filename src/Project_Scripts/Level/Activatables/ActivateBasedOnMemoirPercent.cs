/*
 * Runs the first threshold in list order whose memoirPercent is at or below the share of memoirs
 * collected out of totalMemoirsAcrossActs. Only one list runs, so thresholds go from highest to
 * lowest.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBasedOnMemoirPercent : Activatable {

    [System.Serializable]
    public struct MemoirThreshold {
        [Range(0, 1)]
        public float memoirPercent;
        public List<Activatable> activatables;
    }

    public int totalMemoirsAcrossActs;
    public List<MemoirThreshold> memoirThresholds;

    void Awake() {

        if(memoirThresholds == null) {
            memoirThresholds = new List<MemoirThreshold>();
        }

    }

    public override void Activate() {

        base.Activate();

        // The counts are refreshed before memoirsCollected is read, so the share uses the updated
        // count.
        Singleton<ExternalGameSaveManager>.instance.UpdateMemoirCounts();

        // The total comes from this component's own field; for example, 12 of 40 gives 0.3.
        float memoirPercent = (float)Singleton<ExternalGameSaveManager>.instance.memoirsCollected / totalMemoirsAcrossActs;

        foreach(MemoirThreshold memoirThreshold in memoirThresholds) {

            if(memoirPercent >= memoirThreshold.memoirPercent) {

                foreach(Activatable activatable in memoirThreshold.activatables) {
                    activatable.Activate();
                }

                return;
            }    
        }
    }
}
