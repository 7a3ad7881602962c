/*
 * Wraps the base save and load with optional debug logging and adds no data of its own. OnEnable
 * looks up a PlayerInventory in the scene each time the component is enabled.
 */
using CMSimpleJSON;
using UnityEngine;

public class PlayerInventorySaveable : Saveable
{
    public bool debug;

    public PlayerInventory theInventory;

    public void OnEnable()
    {
        theInventory = FindObjectOfType<PlayerInventory>();
    }

    public override void LoadMe(JSONNode loadedData)
    {
        if(debug)
            Debug.Log("Loading player inventory");

        base.LoadMe(loadedData);
    }

    public override JSONClass SaveMe()
    {
        if (debug)
            Debug.Log("Saving player inventory");

        return base.SaveMe();
    }
}
