using UnityEngine;

public class AIGroupSaveable : Saveable
{
    public bool debug;
    public PlayerAIGroupManager groupManager;

    // Just in case we are not meant to be dealing with this object, destroy ourself in the first frame, don't actually wait for the OnStart Call
    public override void Start()
    {
        // In play mode the component removes itself in its first Start, so it neither saves nor
        // loads at runtime. base.Start is not called.
        if (Application.isPlaying){
            Destroy(this);
        }
    }

    public override CMSimpleJSON.JSONClass SaveMe()
    {
        return base.SaveMe();
    }

    public override void LoadMe(CMSimpleJSON.JSONNode loadedData)
    {
    }
}
