/*
 * When activated, counts how many listed refugee objects are active and switches on the sound
 * object at that index.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivatePlaylistByRefugeeNumber : Activatable
{
    public List<GameObject> mySoundObjects;

    public List<GameObject> refugees;

    private int refugeesSaved;
    private void Start()
    {
        refugeesSaved = 0;
    }

    protected override void VirtualActivate()
    {
        if (debug)
        {
            Debug.Log("ActivatePlaylistByRefugeeNumber.Activate()", this);
        }
        // The counter starts at zero in Start and is only ever increased here.
        for (int i = 0; i < refugees.Count; i++)
        {
            if (refugees[i].activeSelf)
            {
                refugeesSaved++;
            }
        }

        // Counts with no matching sound object activate nothing; on the first activation, for
        // example, two active refugees turn on `mySoundObjects[2]`.
        if (refugeesSaved >= 0 && refugeesSaved < mySoundObjects.Count)
        {
            mySoundObjects[refugeesSaved].SetActive(true);
        }
    }
}
