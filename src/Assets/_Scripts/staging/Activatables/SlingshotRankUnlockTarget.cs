/*
 * Reports its own ID to the rank manager as a slingshot target hit when activated; the hit is
 * ignored until that manager is initialised.
 */
using UnityEngine;

public class SlingshotRankUnlockTarget : Activatable
{
    public int myID;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("SlingshotRankUnlockTarget.Activate()", this);

        if(Singleton<RankManager>.instance_Initialised)
        {
            Singleton<RankManager>.instance.SlingshotRankUnlockTargetHit(myID);
        }
    }
}
