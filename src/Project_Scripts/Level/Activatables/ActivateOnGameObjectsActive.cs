/*
 * Activates activatablesWhenAllOn when every object in checkObjectOn is active in the hierarchy,
 * and activatablesWhenNotAllOn otherwise, so one list runs per call. A null or empty checkObjectOn
 * runs neither list and logs an error instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateOnGameObjectsActive : Activatable
{
    public GameObject[] checkObjectOn;
    public List<Activatable> activatablesWhenAllOn;
    public List<Activatable> activatablesWhenNotAllOn;

    protected override void OnEnable()
    {
        //get activatables
        if (activatablesWhenAllOn == null)
        {
            activatablesWhenAllOn = new List<Activatable>();
        }
        if (activatablesWhenNotAllOn == null)
        {
            activatablesWhenNotAllOn = new List<Activatable>();
        }
    }

    protected override void VirtualActivate()
    {
        if (checkObjectOn != null && checkObjectOn.Length > 0)
        {
            bool allActive = true;

            foreach (GameObject obj in checkObjectOn)
            {
                // activeInHierarchy is false for an object whose parent is inactive, even if its
                // own active flag is set. The loop keeps going after the first inactive object.
                if (!obj.activeInHierarchy)
                    allActive = false;
            }

            //activate list in case that is all true
            if (allActive)
            {
                foreach (Activatable a in activatablesWhenAllOn)
                {
                    a.Activate();
                }
                //activate list in case it's not. 
            } else
            {
                foreach (Activatable a in activatablesWhenNotAllOn)
                {
                    a.Activate();
                }
            }
        } else
        {
            Debug.LogError("Activable Error: Missing Game Object To Check for activation.", this);
        }

    }
}
