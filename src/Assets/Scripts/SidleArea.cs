/*
 * Mobility area for sidling along a wall. Starting a sidle returns the path the player follows and
 * turns on one of two cameras, chosen by where on the path the player starts. DisableCamera turns
 * both off again.
 */
using UnityEngine;
using Cinemachine;

public class SidleArea : MobilityArea
{
    [HideInInspector]
    public bool faceWall;
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("balancePath")]
    public CinemachinePath playerPath;
    public GameObject forwardCamera;
    public GameObject backwardsCamera;
    /// <summary>
    /// Holds the last path position found by EnableCamera. It stays -1 when no path is assigned.
    /// </summary>
    [SerializeField]
    private float pathPoint;
    public CinemachinePath PlayerStartSidle(Vector3 samplePosition)
    {
        EnableCamera(samplePosition);
        return playerPath;
    }

    public void EnableCamera(Vector3 samplePosition)
    {
        pathPoint = -1;
        if (playerPath != null)
        {
            // Searches the whole path, starting at segment 0 with a negative search radius, at the
            // path's own resolution. The result is a position in path units.
            pathPoint = playerPath.FindClosestPoint(samplePosition, 0, -1, playerPath.m_Resolution);
            if (pathPoint >= 0)
            {
                // A start in the first half of the path uses the forward camera; anything later
                // uses the backwards one. For example, with MaxPos 6, a start at 2.5 picks forward
                // and 3 picks backwards.
                if (pathPoint < playerPath.MaxPos / 2)
                {
                    if (forwardCamera != null)
                    {
                        forwardCamera.SetActive(true);
                    }
                }
                else if (backwardsCamera != null)
                {
                    backwardsCamera.SetActive(true);
                }
            }
        }
    }

    public void DisableCamera()
    {
        if (forwardCamera != null && forwardCamera.activeSelf)
        {
            forwardCamera.SetActive(false);
        }
        if (backwardsCamera != null && backwardsCamera.activeSelf)
        {
            backwardsCamera.SetActive(false);
        }
    }
}
