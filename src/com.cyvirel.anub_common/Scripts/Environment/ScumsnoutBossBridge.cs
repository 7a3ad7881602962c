/*
 * Uses trigger events to track whether a collider tagged "Larry" is inside this volume, and on
 * activation deactivates the listed objects only while that is true.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScumsnoutBossBridge : Activatable
{
    public List<GameObject> objectsToDeactivate;

    /// <summary>
    /// This is a single flag, so when any "Larry" collider exits, the flag clears even if another
    /// is still inside.
    /// </summary>
    private bool scumsnoutOnBridge;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("ScumsnoutBossBridge.Activate()", this);
            
        // Activating while the flag is false does nothing.
        if (scumsnoutOnBridge)
        {
            foreach(GameObject g in objectsToDeactivate)
            {
                g.SetActive(false);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (debug)
            Debug.Log("ScumsnoutBossBridge.OnTriggerEnter(" + other.gameObject.name + ")", this);
            
        if (other.tag == "Larry")
        {
            if (debug)
                Debug.Log("Scumsnout is on the bridge");

            scumsnoutOnBridge = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (debug)
            Debug.Log("ScumsnoutBossBridge.OnTriggerExit(" + other.gameObject.name + ")", this);
            
        if (other.tag == "Larry")
        {
            if (debug)
                Debug.Log("Scumsnout is on the bridge");

            scumsnoutOnBridge = false;
        }
    }
}
