/*
 * Picks the way out from under a table by camera direction. Of the candidate stage infos, it
 * returns the one whose reference transform yaw is closest to the main camera's yaw. With no main
 * camera or an empty list, it logs an error and falls back to the base choice. Every entry needs a
 * referenceTransform.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobilitySpot_HidingTableExit : MobilitySpot
{

    public override MobilitySpotStageInfo GetStageInfo(int stage, List<MobilitySpotStageInfo> list)
    {

        if(Camera.main != null && list.Count > 0)
        {
            Vector3 myCameraEulerAngles = Vector3.zero;
            MobilitySpotStageInfo msInfo = list[0];

            // Mathf.DeltaAngle gives the shortest signed difference, in the range -180 to 180, so
            // wrap-around is handled. For example, yaws of 350 and 10 differ by 20, not 340.
            float currentAngle = Mathf.Abs(Mathf.DeltaAngle(msInfo.referenceTransform.eulerAngles.y, Camera.main.transform.eulerAngles.y));
            float comparedAngle = 360;

            Debug.Log("Initial angle from: " + msInfo.referenceTransform.eulerAngles.ToString() + " to " + Camera.main.transform.eulerAngles.ToString() + " = " + currentAngle, msInfo.referenceTransform);

            for (int i = 1; i < list.Count; i++)
            {
                comparedAngle = Mathf.Abs(Mathf.DeltaAngle(list[i].referenceTransform.eulerAngles.y, Camera.main.transform.eulerAngles.y));
                Debug.Log("Comparing angle: " + currentAngle, msInfo.referenceTransform);
                Debug.Log("To angle from " + list[i].referenceTransform.eulerAngles.ToString() + " to " + Camera.main.transform.eulerAngles.ToString() + " = " + comparedAngle, list[i].referenceTransform);
                // Strict less-than keeps the earlier entry on ties, so when two exits face the
                // camera equally, the one nearer the front of the list wins.
                if (comparedAngle < currentAngle)
                {
                    msInfo = list[i];
                    currentAngle = comparedAngle;
                }
            }

            Debug.Log("Returning stage", msInfo.referenceTransform);
            return msInfo;
        }

        Debug.LogError("Main camera is null!  Cannot get direction to come out from under table.", this);
        return base.GetStageInfo(stage, list);
    }

}
