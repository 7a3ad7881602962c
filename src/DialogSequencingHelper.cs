/*
 * Saves and restores which PlayDialogList is the checkpoint list, stored by its GameObject name
 * under "list". UpdateSavedList keeps at most one list flagged activateAfterCheckpoint by clearing
 * the old list's flag before setting the new one. SaveMe first promotes currentDialogList to the
 * saved list and then writes its name. LoadMe looks the name up, promotes the list it finds, and
 * makes the saved list current again.
 */
using CMSimpleJSON;
using System;
using UnityEngine;

public class DialogSequencingHelper : Saveable
{
    public PlayDialogList currentDialogList;
    public PlayDialogList savedDialogList;

    /// <summary>
    /// newList must not be null, since its flag is set without a check.
    /// </summary>
    public void UpdateSavedList(PlayDialogList newList)
    {
        if (savedDialogList != null)
        {
            savedDialogList.activateAfterCheckpoint = false;
            Debug.Log("Turning off old list: " + savedDialogList + " " + savedDialogList.activateAfterCheckpoint);
        }
        savedDialogList = newList;
        savedDialogList.activateAfterCheckpoint = true;
        Debug.Log("Turning on new list: " + savedDialogList + " " + savedDialogList.activateAfterCheckpoint);
    }

    public override JSONClass SaveMe()
    {
        JSONClass savedData = base.SaveMe();

        try
        {
            if (currentDialogList != null)
                UpdateSavedList(currentDialogList);

            if (savedDialogList != null)
                savedData["list"] = savedDialogList.name;
        }
        catch (Exception e)
        {
            throw e;
        }

        return savedData;
    }

    /// <summary>
    /// Loads the state of the object from the data given.
    /// </summary>
    /// <param name="loadedData">The data to load the state from</param>
    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try
        {
            GameObject playDialogListGO = null;
            PlayDialogList playDialogList = null;

            if (loadedData["list"] != null)
            {
                // GameObject.Find matches by name among active objects; if nothing is found, the
                // previously saved list stays.
                playDialogListGO = GameObject.Find(loadedData["list"]);
                if (playDialogListGO != null)
                {
                    playDialogList = playDialogListGO.GetComponent<PlayDialogList>();
                }
            }

            if (playDialogList != null)
                UpdateSavedList(playDialogList);

            // Runs even when the lookup failed, so the current list becomes whatever was saved
            // before, which may be null.
            currentDialogList = savedDialogList;
         
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
