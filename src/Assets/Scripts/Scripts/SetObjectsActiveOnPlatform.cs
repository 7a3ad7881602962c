/*
 * Sets a list of objects active or inactive according to the platform, each time the component is
 * enabled. On a listed platform every object gets ifTrueState; on any other platform it gets the
 * opposite.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetObjectsActiveOnPlatform : MonoBehaviour {

    public List<GameObject> myGameObjects;
    public List<RuntimePlatform> myPlatforms;
    public bool ifTrueState;

    public void OnEnable()
    {
        ToggleObjects();
    }

    public void ToggleObjects()
    {
        if(myGameObjects != null)
        {
            // For example, with ifTrueState false and a platform listed, the objects are hidden on
            // that platform and shown on all others.
            if (myPlatforms.Contains(Application.platform))
            {
                for (int i = 0; i < myGameObjects.Count; i++)
                {
                    // Null entries are skipped. myPlatforms must be assigned whenever
                    // myGameObjects is.
                    if (myGameObjects[i] != null)
                    {
                        myGameObjects[i].SetActive(ifTrueState);
                    }
                }
            }
            else
            {
                for (int i = 0; i < myGameObjects.Count; i++)
                {
                    if (myGameObjects[i] != null)
                    {
                        myGameObjects[i].SetActive(!ifTrueState);
                    }
                }
            }
        }
    }
}
