/*
 * Saves and restores the enabled and isTrigger flags of a list of colliders, each flag only when
 * its save option is set. Entries are keyed by list index, so the list order must match between
 * saving and loading.
 */
using System;
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;

public class ColliderSaveable : Saveable {
    public List<Collider> myColliders;
    public bool saveEnabled;
    public bool saveIsTrigger;
    public bool startDisabled;

    override public void Start() {
        // DONT DO THIS IN EDITMODE
        if (!Application.isPlaying) return;

        // startDisabled turns every listed collider off before base.Start runs; a later LoadMe can
        // turn them back on when saveEnabled is set.
        if (startDisabled == true) {
            foreach (var col in myColliders) {
                col.enabled = false;
            }
        }
        base.Start();
    }

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (myColliders != null) {
                for (int i = 0; i < myColliders.Count; i++) {
                    // The key is the flag name plus the index, so an enabled collider at index 2
                    // is saved as "enabled2" = "t".
                    if (saveEnabled) thisData["enabled" + i] = myColliders[i].enabled == true ? "t" : "f";

                    if (saveIsTrigger) thisData["isTrigger" + i] = myColliders[i].isTrigger == true ? "t" : "f";
                }
            }
        } catch (Exception err) {
            throw err;
        }

        return thisData;
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);

        try {
            if ((string)loadedData["uniqueId"] == uniqueId &&
                myColliders != null) {
                for (int i = 0; i < myColliders.Count; i++) {
                    // A missing key does not read as "t", so the flag becomes false.
                    if (saveEnabled) myColliders[i].enabled = loadedData["enabled" + i].Value == "t" ? true : false;
                    if (saveIsTrigger) myColliders[i].isTrigger = loadedData["isTrigger" + i].Value == "t" ? true : false;
                }
            }
        } catch (Exception err) {
            throw err;
        }
    }
}
