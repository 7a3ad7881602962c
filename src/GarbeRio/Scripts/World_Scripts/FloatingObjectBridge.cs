/*
 * Tracks the rest points that floating objects are sent to: GetNearestRestPoint hands each caller
 * the closest unclaimed point and claims it, BarrelInPosition records an arrival, and once every
 * point is filled the bridge is marked complete and its activatables fire. SetBridgeCompleteStatus
 * sets or clears all of this at once, and GetTargetByID finds a point by its saved id.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloatingObjectBridge : MonoBehaviour
{
    public float heightOffset = 0f;
    public float speed = 1.0f;
    public List<RestPoint> myRestPoints;
    public Activatable[] activatables;
    protected bool m_BridgeComplete = false;

    public bool bridgeComplete
    {
        get
        {
            return m_BridgeComplete;
        }

        protected set
        {
            m_BridgeComplete = value;
        }
    }

    /// <summary>
    /// Per-point state: objectInbound once the point is handed out, objectInPosition once its
    /// object has arrived.
    /// </summary>
    [System.Serializable]
    public class RestPoint
    {
        public Saveable point;
        public bool objectInbound = false;
        public bool objectInPosition = false;
    }

    public Saveable mySaveable;


    void Start()
    {
        
    }

    public Saveable GetNearestRestPoint(Vector3 position)
    {
        int closestIndex = -1;
        Saveable closestPoint = null;
        float storedDistance = float.PositiveInfinity;
        float tempDistance = float.PositiveInfinity;

        for(int i = 0; i < myRestPoints.Count; i++)
        {
            // Claimed points are skipped; with unclaimed points at distances 4 and 2, the one at 2
            // is returned and marked inbound. When every point is claimed, null is returned.
            if (myRestPoints[i].objectInbound == false)
            {
                tempDistance = Vector3.Distance(myRestPoints[i].point.transform.position, position);

                if (tempDistance < storedDistance)
                {
                    closestIndex = i;
                    storedDistance = tempDistance;
                } 
                
            }
        }

        if (closestIndex >= 0)
        {
            closestPoint = myRestPoints[closestIndex].point;
            myRestPoints[closestIndex].objectInbound = true;
        }

        return closestPoint;
    }

    public void BarrelInPosition(Saveable point)
    {
        bool success = true;
        foreach(RestPoint rp in myRestPoints)
        {
            if (rp.point == point)
            {
                rp.objectInPosition = true;
            }

            // Points are matched by reference, and the loop visits every point, so success
            // reflects all of them, not just those up to the match.
            if (!rp.objectInPosition)
            {
                success = false;
            }
        }

        if (success == true)
        {
            // With no activatables the bridge is not marked complete here, even when all points
            // are filled.
            if (activatables != null && activatables.Length > 0)
            {
                bridgeComplete = true;

                foreach (Activatable a in activatables)
                {
                    a.Activate();
                }
            }
        }
    }

    /// <summary>
    /// Sets whether or not the bridge is necessarily considered complete. set to true if loading an already complete save or if a PlayerDeathReset is doing a full level reset
    /// </summary>
    public void SetBridgeCompleteStatus(bool complete)
    {
        bridgeComplete = complete;
        foreach (RestPoint rp in myRestPoints)
        {
            rp.objectInbound = complete;
            rp.objectInPosition = complete;
        }
    }

    public Saveable GetTargetByID(string targetID)
    {
        Saveable returnTarget = null;

        foreach (RestPoint r in myRestPoints)
        {
            // The first point with a matching uniqueId wins; null when none matches.
            if (r.point.uniqueId == targetID)
            {
                returnTarget = r.point;
                break;
            }
        }

        return returnTarget;
    }
}
