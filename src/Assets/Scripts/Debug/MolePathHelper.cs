/*
 * Editor context-menu tool that pins a CinemachinePath's end waypoints to two MoleDigInfo
 * reference transforms. It converts their world positions into the path's local space and aims
 * each end tangent along the segment to its neighbour. Waypoints are structs, so each is copied
 * into manipulationPoint, edited, then stored back into the array.
 */
using UnityEngine;
using Cinemachine;

public class MolePathHelper : MonoBehaviour
{
    public MoleDigInfo pointA;
    public MoleDigInfo pointB;
    public CinemachinePath myPath;

    private CinemachinePath.Waypoint manipulationPoint;
    private Vector3 newTanget;
    
    [ContextMenu("Update Path End Points")]
    public void UpdatePath()
    {
        if(pointA != null && pointB != null && myPath != null)
        {
            // Padding to two waypoints guarantees that index 0 differs from Length-1 and that
            // indices 1 and Length-2 exist for the tangents.
            if(myPath.m_Waypoints.Length < 2)
            {
                CinemachinePath.Waypoint[] oldPoints = myPath.m_Waypoints;
                CinemachinePath.Waypoint[] newPoints = new CinemachinePath.Waypoint[2];
                if(oldPoints.Length == 1)
                {
                    newPoints[0] = oldPoints[0];
                }

                myPath.m_Waypoints = newPoints;
            }
            manipulationPoint = myPath.m_Waypoints[0];
            // Waypoint positions are stored relative to the path's transform, hence
            // InverseTransformPoint.
            manipulationPoint.position = myPath.transform.InverseTransformPoint(pointA.referenceTransform.position);
            myPath.m_Waypoints[0] = manipulationPoint;

            manipulationPoint = myPath.m_Waypoints[myPath.m_Waypoints.Length - 1];
            manipulationPoint.position = myPath.transform.InverseTransformPoint(pointB.referenceTransform.position);
            myPath.m_Waypoints[myPath.m_Waypoints.Length - 1] = manipulationPoint;

            manipulationPoint = myPath.m_Waypoints[0];
            newTanget = Vector3.Normalize(myPath.m_Waypoints[1].position - myPath.m_Waypoints[0].position);
            // The start tangent is flattened after normalising, so it is horizontal and may be
            // shorter than 1; the end tangent keeps its vertical part.
            newTanget.y = 0;
            manipulationPoint.tangent = newTanget;
            myPath.m_Waypoints[0] = manipulationPoint;
            
            manipulationPoint = myPath.m_Waypoints[myPath.m_Waypoints.Length - 1];
            newTanget = Vector3.Normalize(myPath.m_Waypoints[myPath.m_Waypoints.Length - 1].position - myPath.m_Waypoints[myPath.m_Waypoints.Length - 2].position);
            manipulationPoint.tangent = newTanget;
            myPath.m_Waypoints[myPath.m_Waypoints.Length - 1] = manipulationPoint;

            
        }
        else
        {
            if(myPath == null)
                Debug.LogWarning("No CinemachinePath Assigned");

            if(pointA == null)
                Debug.LogWarning("Point A is not assigned");

            if(pointB == null)
                Debug.LogWarning("Point B is not assigned");
        }
    }
}
