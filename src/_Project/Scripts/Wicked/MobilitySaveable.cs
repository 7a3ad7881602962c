/*
 * Applies a fixed scene layout on load and saves nothing beyond the base record. After the base
 * data is applied, LoadMe switches the listed objects on, then switches the other listed objects
 * off. It then marks mobility spots as usable or unusable, and resets usable spots to stage zero.
 * Apart from the base call, the result never depends on the values in the loaded record.
 */
using CMSimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class MobilitySaveable : Saveable
{
    public List<GameObject> turnOnObjects;
    public List<GameObject> turnOffObjects;
    /// <summary>
    /// Spots here become usable at stage zero on load. A spot that is also in notReadyForUse ends
    /// up unusable, because that list is applied last.
    /// </summary>
    public List<MobilitySpot> readyForUse;
    public List<MobilitySpot> notReadyForUse;

    public override JSONClass SaveMe()
    {
        JSONClass jsonClass = base.SaveMe();

        return jsonClass;
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        // Turn things on first, since they could be in turnOffObjects as well.
        if (turnOnObjects != null)
        {
            for (int i = 0; i < turnOnObjects.Count; i++)
            {
                if (turnOnObjects[i] != null)
                {
                    turnOnObjects[i].SetActive(true);
                }
            }
        }

        if (turnOffObjects != null)
        {
            for (int i = 0; i < turnOffObjects.Count; i++)
            {
                if (turnOffObjects[i] != null)
                {
                    turnOffObjects[i].SetActive(false);
                }
            }
        }

        if (readyForUse != null)
        {
            for (int i = 0; i < readyForUse.Count; i++)
            {
                if (readyForUse[i] != null)
                {
                    readyForUse[i].readyForUse = true;
                    readyForUse[i].currentStage = 0;
                    // This is an exact type check, so a class derived from
                    // MobilitySpot_SqueezeTunnel would keep its inside flag.
                    if (readyForUse[i].GetType() == typeof(MobilitySpot_SqueezeTunnel))
                    {
                        ((MobilitySpot_SqueezeTunnel)readyForUse[i]).inside = false;
                    }
                }
            }
        }

        if (notReadyForUse != null)
        {
            for (int i = 0; i < notReadyForUse.Count; i++)
            {
                if (notReadyForUse[i] != null)
                {
                    notReadyForUse[i].readyForUse = false;
                }
            }
        }
    }
}
