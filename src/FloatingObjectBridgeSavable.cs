/*
 * Saves whether a floating-object bridge is complete and, when the record's uniqueId matches,
 * hands that flag back through SetBridgeCompleteStatus. Start falls back to a FloatingObjectBridge
 * component on the same GameObject.
 */
using CMSimpleJSON;
using UnityEngine;

public class FloatingObjectBridgeSavable : Saveable {
    public FloatingObjectBridge bridge;

    override public void Start() {
        base.Start();
        if (bridge == null) bridge = GetComponent(typeof(FloatingObjectBridge)) as FloatingObjectBridge;
    }

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (bridge != null) {
                thisData["complete"] = bridge.bridgeComplete == true ? "t" : "f";
            }
        } catch (System.Exception err) {
            throw err;
        }

        return thisData;
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);

        try {
            if (bridge != null && (string)loadedData["uniqueId"] == uniqueId) {
                // A missing complete key does not read as "t", so the bridge is set incomplete.
                bridge.SetBridgeCompleteStatus(loadedData["complete"].Value == "t" ? true : false);
            }
        } catch (System.Exception err) {
            throw err;
        }
    }
}
