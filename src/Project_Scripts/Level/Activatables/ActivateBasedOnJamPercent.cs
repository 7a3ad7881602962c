/*
 * Computes the share of jam collected out of the grand total and runs the first threshold in list
 * order whose jamPercent is at or below that share. Only one threshold runs, so thresholds must be
 * listed from highest to lowest to pick the best one reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateBasedOnJamPercent : Activatable {

    [System.Serializable]
    public struct JamThreshold {
        [Range(0, 1)]
        public float jamPercent;
        public List<Activatable> activatables;
    }

    public List<JamThreshold> jamThresholds;

    void Awake() {

        if(jamThresholds == null) {
            jamThresholds = new List<JamThreshold>();
        }

    }

    public override void Activate() {

        base.Activate();

        Debug.Log("jamCollected: " + Singleton<ExternalGameSaveManager>.instance.jamCollected + ", jamGrandTotal: " + Singleton<RankManager>.instance.jamGrandTotal);

        // The cast makes this a float division: 30 of 50 gives 0.6, so with thresholds 0.9, 0.5
        // and 0, only the 0.5 list runs.
        float jamPercent = (float)Singleton<ExternalGameSaveManager>.instance.jamCollected / Singleton<RankManager>.instance.jamGrandTotal;

        foreach(JamThreshold jamThreshold in jamThresholds) {

            if(jamPercent >= jamThreshold.jamPercent) {

                foreach(Activatable activatable in jamThreshold.activatables) {
                    activatable.Activate();
                }

                return;
            }    
        }
    }
}
