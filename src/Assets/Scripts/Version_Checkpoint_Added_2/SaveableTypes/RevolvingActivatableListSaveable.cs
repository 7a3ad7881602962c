/*
 * Saves the list's listIndexToActivate as a string under "listIndex" and parses it back on load.
 * When no list is assigned, both steps only run the base saveable logic.
 */
using CMSimpleJSON;
using UnityEngine;

public class RevolvingActivatableListSaveable : Saveable
{
    public RevolvingActivatableList myRevolvingActivatableList;
    public override JSONClass SaveMe()
    {
        JSONClass theData = base.SaveMe();
        try
        {
            if (myRevolvingActivatableList != null)
            {
                theData["listIndex"] = myRevolvingActivatableList.listIndexToActivate.ToString();
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return theData;
    }
    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            if (myRevolvingActivatableList != null)
            {
                // A non-numeric stored value makes int.Parse throw, and the exception is rethrown.
                myRevolvingActivatableList.listIndexToActivate = int.Parse((string)loadedData["listIndex"]);
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }
}
