/*
 * Randomly enables one of two GameObject lists and disables the other. It does this once at Start
 * and again each time the testChoose flag is ticked in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateGroupRandomly : MonoBehaviour
{
    public List<GameObject> groupA;
    public List<GameObject> groupB;
    
    [Tooltip("0 will choose B every time; 1 will choose A every time; .5 will choose each evenly.")]
    [Range(0, 1)]
    public float chance;

    /// <summary>
    /// This works as a one-shot trigger: Update clears it and runs Choose, so each tick gives one
    /// new roll.
    /// </summary>
    public bool testChoose;

    // Start is called before the first frame update
    void Start()
    {
        Choose();
    }

    // Update is called once per frame
    void Update()
    {
        if (testChoose)
        {
            testChoose = false;
            Choose();
        }
    }

    public void Choose()
    {
        // Random.value lies in [0,1], and val < chance picks A. With chance 0.3, a roll of 0.25
        // picks A, and 0.3 or above picks B.
        float val = Random.value;
        if (val < chance)
        {
            Debug.Log("Value was " + val.ToString() + "; Chance was " + chance.ToString() + "; Group A was chosen");
            for (int i = 0; i < groupA.Count; i++)
            {
                // Unity's bool conversion skips entries that are null or destroyed.
                if(groupA[i])
                    groupA[i].SetActive(true);
            }
            // Both lists are always written. An object in both lists ends in the state set by the
            // second loop: inactive when A wins, active when B wins.
            for (int i = 0; i < groupB.Count; i++)
            {
                if(groupB[i])
                    groupB[i].SetActive(false);
            }
        }
        else
        {
            Debug.Log("Value was " + val.ToString() + "; Chance was " + chance.ToString() + "; Group B was chosen");
            for (int i = 0; i < groupB.Count; i++)
            {
                if(groupB[i])
                    groupB[i].SetActive(true);
            }
            for (int i = 0; i < groupA.Count; i++)
            {
                if(groupA[i])
                    groupA[i].SetActive(false);
            }
        }
    }
}
