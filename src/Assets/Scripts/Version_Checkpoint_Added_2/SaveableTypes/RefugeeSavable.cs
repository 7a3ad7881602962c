/*
 * Saves a refugee's world position and local Euler angles as colon-joined "x:y:z" strings on top
 * of the base saveable data. On load, for a matching id, it warps the navigation agent to the
 * saved position and applies the saved rotation. It then points the agent's destination at where
 * it now stands and clears the refugee's state.
 */
using CMSimpleJSON;
using UnityEngine;

public class RefugeeSavable : Saveable
{
    public Refugee theRefugee;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();
        try
        {
            jsonClass["position"] = theRefugee.transform.position.x + ":" + theRefugee.transform.position.y + ":" + theRefugee.transform.position.z;
            jsonClass["rotation"] = theRefugee.transform.localEulerAngles.x + ":" + theRefugee.transform.localEulerAngles.y + ":" + theRefugee.transform.localEulerAngles.z;
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return jsonClass;
    }
    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            // Data is applied only when the stored id equals this saveable's uniqueId; other
            // entries are ignored.
            if ((string)loadedData["uniqueId"] == uniqueId)
            {
                Vector3 theLoadedPosition = Vector3.zero;
                string[] tempPos = ((string)loadedData["position"]).Split(':');
                // "1.5:0:-2" parses to (1.5, 0, -2); fewer than three parts leaves the zero
                // vector, so the refugee warps to the world origin.
                if (tempPos.Length > 2)
                {
                    theLoadedPosition.x = float.Parse(tempPos[0]);
                    theLoadedPosition.y = float.Parse(tempPos[1]);
                    theLoadedPosition.z = float.Parse(tempPos[2]);
                }
                // Warp moves the agent directly instead of sending it along a path.
                theRefugee.myNavMeshAgent.Warp(theLoadedPosition);

                theLoadedPosition = Vector3.zero;
                string[] tempRot = ((string)loadedData["rotation"]).Split(':');
                if (tempRot.Length > 2)
                {
                    theLoadedPosition.x = float.Parse(tempRot[0]);
                    theLoadedPosition.y = float.Parse(tempRot[1]);
                    theLoadedPosition.z = float.Parse(tempRot[2]);
                }
                theRefugee.transform.localEulerAngles = theLoadedPosition;

                // Targeting its own position keeps the agent from walking on toward a destination
                // set before the load.
                theRefugee.myNavMeshAgent.destination = theRefugee.transform.position;

                theRefugee.SetBlankState();
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }
}
