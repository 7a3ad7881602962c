/*
 * Saveable kept alongside an AITarget that stores only the base Saveable data. Start fills
 * theTarget from the same GameObject when it is unassigned.
 */
using UnityEngine;
using CMSimpleJSON;

public class AITargetSaveable : Saveable
{
    public AITarget theTarget;

    public override void Start()
    {
        base.Start();
        if (this.theTarget == null)
        {
            this.theTarget = this.GetComponent<AITarget>();
        }
    }

    public override JSONClass SaveMe()
    {
        return base.SaveMe();
    }

    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
    }
}
