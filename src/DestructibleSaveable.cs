/*
 * Saves and restores a destructible object through up to four helper components, each handled only
 * when present. SaveMe records the activator's activation count, the active flag of each object in
 * the active-status list, and, for the shrink-and-remove component, the root effect's active flag
 * plus each affected piece's active flag, local position, rotation and scale. LoadMe writes these
 * back in the same index order. It then zeroes the velocities of the explosion's rigidbodies.
 */
using System;
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;

public class DestructibleSaveable : Saveable {
    public PhysicsEventActivator myTriggerActivate;
    public SetObjectActiveStatus mySetObjectActiveStatus;
    public ShrinkAndRemove myShrinkNRemove;
    public ExplosionAtPoint myExplosionAtPoint;

    override public void Start() {
        base.Start();

        if (myTriggerActivate == null) myTriggerActivate = GetComponent<PhysicsEventActivator>();
        // Only a ToggleActiveObjects component is looked up to fill the active-status field.
        if (mySetObjectActiveStatus == null) mySetObjectActiveStatus = GetComponent<ToggleActiveObjects>();
        if (myShrinkNRemove == null) myShrinkNRemove = GetComponentInChildren<ShrinkAndRemove>();
    }

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (myTriggerActivate != null) {
                // Key scheme: tc holds the activation count, oac and oa plus an index the object
                // count and flags, reg the root effect flag, pc the piece count, and a, p, r and s
                // plus an index each piece's active flag, position, rotation and scale.
                thisData["tc"] = myTriggerActivate.numActivates.ToString();
            }

            if (mySetObjectActiveStatus != null) {
                List<GameObject> objsList = mySetObjectActiveStatus.myGameObjects;
                if (objsList != null) {
                    thisData["oac"] = objsList.Count.ToString();

                    for (int i = 0; i < objsList.Count; i++) {
                        // A destroyed or missing entry is saved as inactive.
                        if (objsList[i] != null && objsList[i].activeSelf == true) {
                            thisData["oa" + i] = "t";
                        } else {
                            thisData["oa" + i] = "f";
                        }
                    }
                }
            }

            if (myShrinkNRemove != null) {
                // reg is written only when a root effect object exists, and LoadMe restores it
                // only when the key is present.
                if (myShrinkNRemove.rootEffectGO != null) {
                    if (myShrinkNRemove.rootEffectGO.activeSelf == true) {
                        thisData["reg"] = "t";
                    } else {
                        thisData["reg"] = "f";
                    }
                }

                thisData["pc"] = myShrinkNRemove.transformsToEffect.Count.ToString();
                List<Transform> cList = myShrinkNRemove.transformsToEffect;
                for (int i = 0; i < cList.Count; i++) {
                    if (cList[i].gameObject.activeSelf == true) {
                        thisData["a" + i] = "t";
                    } else {
                        thisData["a" + i] = "f";
                    }

                    // Each vector is joined with ':', so a piece at index 3 with scale (1, 0.5, 1)
                    // is saved as "s3" = "1:0.5:1".
                    thisData["p" + i] = cList[i].localPosition.x + ":" +
                                        cList[i].localPosition.y + ":" +
                                        cList[i].localPosition.z;

                    thisData["r" + i] = cList[i].localEulerAngles.x + ":" +
                                        cList[i].localEulerAngles.y + ":" +
                                        cList[i].localEulerAngles.z;

                    thisData["s" + i] = cList[i].localScale.x + ":" +
                                        cList[i].localScale.y + ":" +
                                        cList[i].localScale.z;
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
            if (myTriggerActivate != null) {
                myTriggerActivate.numActivates = loadedData["tc"].AsInt;
            }

            if (mySetObjectActiveStatus != null) {
                List<GameObject> objsList = mySetObjectActiveStatus.myGameObjects;

                if (objsList != null) {
                    int objCount = loadedData["oac"].AsInt;

                    // The loop runs over the saved count, not the list length, so the saved and
                    // current lists must line up index for index.
                    for (int i = 0; i < objCount; i++) {
                        if (objsList[i] != null) {
                            objsList[i].SetActive(loadedData["oa" + i].Value == "t" ? true : false);
                        }
                    }
                }
            }

            if (myShrinkNRemove != null) {
                if (loadedData["reg"] != null) {
                    myShrinkNRemove.rootEffectGO.SetActive(loadedData["reg"].Value == "t" ? true : false);
                }

                int cCount = loadedData["pc"].AsInt;
                // One vector is reused for position, rotation and scale and reset to zero before
                // each parse; with fewer than three parts that value stays zero.
                Vector3 thestring = Vector3.zero;

                for (int i = 0; i < cCount; i++) {
                    myShrinkNRemove.transformsToEffect[i].gameObject.SetActive(loadedData["a" + i].Value == "t" ? true : false);

                    thestring = Vector3.zero;
                    string[] vec = ((string)loadedData["p" + i]).Split(':');
                    if (vec.Length > 2) {
                        thestring.x = float.Parse(vec[0]);
                        thestring.y = float.Parse(vec[1]);
                        thestring.z = float.Parse(vec[2]);
                    }
                    myShrinkNRemove.transformsToEffect[i].localPosition = thestring;

                    thestring = Vector3.zero;
                    vec = ((string)loadedData["r" + i]).Split(':');
                    if (vec.Length > 2) {
                        thestring.x = float.Parse(vec[0]);
                        thestring.y = float.Parse(vec[1]);
                        thestring.z = float.Parse(vec[2]);
                    }
                    myShrinkNRemove.transformsToEffect[i].localEulerAngles = thestring;

                    thestring = Vector3.zero;
                    vec = ((string)loadedData["s" + i]).Split(':');
                    if (vec.Length > 2) {
                        thestring.x = float.Parse(vec[0]);
                        thestring.y = float.Parse(vec[1]);
                        thestring.z = float.Parse(vec[2]);
                    }
                    myShrinkNRemove.transformsToEffect[i].localScale = thestring;
                }
            }

            // Velocities are cleared after the transforms are restored, so the rigidbodies start
            // from the loaded pose at rest.
            if (myExplosionAtPoint != null) {
                if (myExplosionAtPoint.rigidbodies != null) {
                    foreach (Rigidbody rb in myExplosionAtPoint.rigidbodies) {
                        rb.velocity = Vector3.zero;
                        rb.angularVelocity = Vector3.zero;
                    }
                }
            }
        } catch (Exception err) {
            throw err;
        }
    }
}
