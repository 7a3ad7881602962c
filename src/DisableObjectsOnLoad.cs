/*
 * On load, deactivates every listed object whatever the saved data holds, without calling the base
 * LoadMe.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableObjectsOnLoad : Saveable {
    public List<GameObject> objects;

    public override void LoadMe(CMSimpleJSON.JSONNode loadedData) {
        if (objects != null) {
            for (int i = 0; i < objects.Count; i++) {
                objects[i].SetActive(false);
            }
        }
    }
}
