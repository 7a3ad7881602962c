/*
 * Tracks which refugees were saved through the dumbwaiter and shows their counterparts when
 * activated. savedRefugees and toLoadRefugees are parallel lists: a saved refugee at index i maps
 * to the loader refugee at the same index. Each refugeeSaved event appends the mapped refugee to
 * loadRefugees. Start hides every loader refugee, activation shows those collected, and SaveMe
 * stores their indices as JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using CMSimpleJSON;

public class LoadSavedRefugees : Activatable
{
    [SerializeField]
    public List<Refugee_AI> savedRefugees;
    public List<Refugee_AI> toLoadRefugees;
    public List<Refugee_AI> loadRefugees;

    protected override void OnEnable()
    {
        RefugeeToDumbwaiter.refugeeSaved += RefugeeInDumbwaiter;
    }

    protected override void OnDisable()
    {
        RefugeeToDumbwaiter.refugeeSaved -= RefugeeInDumbwaiter;
    }

    protected override void VirtualActivate()
    {
        LoadSaved();
    }

    void RefugeeInDumbwaiter(Refugee_AI inWaiter)
    {
        if (savedRefugees == null) savedRefugees = new List<Refugee_AI>();
        if (toLoadRefugees == null) toLoadRefugees = new List<Refugee_AI>();

        LoadSavedRefugeeIntoLoader(inWaiter);
    }

    void LoadSavedRefugeeIntoLoader(Refugee_AI savedRefugee)
    {
        Debug.Log("Saved: " + savedRefugee.AIName);
        // Matching happens only when both lists have the same count; otherwise the event is
        // ignored. If a refugee is listed twice, each matching index is added, and saving the same
        // refugee again adds it again.
        if (savedRefugees != null && toLoadRefugees != null && savedRefugees.Count == toLoadRefugees.Count)
        {
            for (int i = 0; i < savedRefugees.Count; i++)
            {
                Debug.Log("Saved: " + savedRefugee.AIName + " Checked: " + savedRefugees[i]);
                if (savedRefugees[i] == savedRefugee)
                {
                    Debug.Log("Load: " + toLoadRefugees[i].AIName);
                    loadRefugees.Add(toLoadRefugees[i]);
                }
            }
        }
    }

    public void LoadSaved()
    {
        if (loadRefugees != null)
        {
            foreach (Refugee_AI refugeeAI in loadRefugees)
            {
                Debug.Log("ShowMe: " + refugeeAI.AIName);
                refugeeAI.gameObject.SetActive(true);
            }
        }
    }

    public void HideAllLoading()
    {
    }

    public void Start()
    {
        if (toLoadRefugees != null)
        {
            foreach (Refugee_AI refugeeAI in toLoadRefugees)
            {
                refugeeAI.gameObject.SetActive(false);
            }
        }
    }

    #region JSON Loading
    /// <summary>
    /// Each entry is stored as its index in toLoadRefugees. For example, if loadRefugees holds only
    /// toLoadRefugees[2], the result is savedRefugeesCount = "1" and savedRefugees_0 = "2". With no
    /// loadRefugees list, an empty object is returned.
    /// </summary>
    public JSONClass SaveMe()
    {
        JSONClass myJSON = new JSONClass();

        if (loadRefugees != null)
        {
            List<int> savedIDs = new List<int>();

            foreach (Refugee_AI savedRefugee in loadRefugees)
            {
                for (int i = 0; i < toLoadRefugees.Count; i++)
                {
                    if (savedRefugee == toLoadRefugees[i])
                    {
                        savedIDs.Add(i);
                    }
                }
            }

            myJSON["savedRefugeesCount"] = savedIDs.Count.ToString();

            for (int i = 0; i < savedIDs.Count; i++)
            {
                myJSON["savedRefugees_" + i] = savedIDs[i].ToString();
            }
        }

        return myJSON;
    }
    #endregion
}
