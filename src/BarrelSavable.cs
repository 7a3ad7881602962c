/*
 * Persists one barrel's local position, local rotation and active flag through the Saveable
 * save/load cycle. Start falls back to this component's own transform when no root is assigned.
 * SaveMe adds the three values to the base record as colon-joined strings, and LoadMe parses them
 * back only when the record's uniqueId matches this object's.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class BarrelSavable : Saveable {
    public Transform barrelRoot;

    override public void Start() {
        base.Start();

        if (barrelRoot == null) {
            barrelRoot = transform;
        }
    }

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (barrelRoot != null) {
                // Components are joined with ':', so a local position of (1.5, 0, -2) is stored as
                // "1.5:0:-2"; LoadMe splits on the same character.
                thisData["position"] = barrelRoot.transform.localPosition.x + ":" +
                                       barrelRoot.transform.localPosition.y + ":" +
                                       barrelRoot.transform.localPosition.z;

                thisData["rotation"] = barrelRoot.transform.localEulerAngles.x + ":" +
                                       barrelRoot.transform.localEulerAngles.y + ":" +
                                       barrelRoot.transform.localEulerAngles.z;

                if (barrelRoot.gameObject.activeSelf == true) {
                    thisData["enabled"] = "tr";
                } else {
                    thisData["enabled"] = "fa";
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
            // Records for other objects are ignored, so one barrel never takes another's state.
            if (barrelRoot != null &&
                (string)loadedData["uniqueId"] == uniqueId) {
                Vector3 thisV = Vector3.zero;
                string startVector = loadedData["rotation"];
                if (startVector != null) {
                    string[] vectors = startVector.Split(':');
                    // With fewer than three parts the vector stays at zero, so a malformed string
                    // still writes a zero rotation instead of skipping it.
                    if (vectors.Length > 2) {
                        thisV.x = float.Parse(vectors[0]);
                        thisV.y = float.Parse(vectors[1]);
                        thisV.z = float.Parse(vectors[2]);
                    }
                    barrelRoot.transform.localEulerAngles = thisV;
                }

                thisV = Vector3.zero;
                startVector = loadedData["position"];
                if (startVector != null) {
                    string[] vectors = startVector.Split(':');
                    if (vectors.Length > 2) {
                        thisV.x = float.Parse(vectors[0]);
                        thisV.y = float.Parse(vectors[1]);
                        thisV.z = float.Parse(vectors[2]);
                    }
                    barrelRoot.transform.localPosition = thisV;
                }

                string activeString = loadedData["enabled"];
                // Only an exact "tr" activates the barrel; a missing key or any other text
                // deactivates it.
                if (activeString != null && string.Compare(activeString, "tr") == 0) {
                    barrelRoot.gameObject.SetActive(true);
                } else {
                    barrelRoot.gameObject.SetActive(false);
                }
            }
        } catch (Exception err) {
            throw err;
        }
    }
}
