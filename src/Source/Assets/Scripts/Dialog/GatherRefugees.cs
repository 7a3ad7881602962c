/*
 * Tracks which refugees stand inside this trigger and starts an Ink story once when their number
 * reaches totalRefugees. For example, when totalRefugees is 3, the third refugee to enter starts
 * it. A checkpoint reset re-arms the trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class GatherRefugees : MonoBehaviour
{
    public int totalRefugees;
    public List<GameObject> presentRefugees;

    public string inkChapter;
    public string inkParagraph;

    private bool activated;

    private void Start()
    {
        presentRefugees = new List<GameObject>();
    }

    void OnEnable()
    {
        SaveManager.checkPointReset += SaveManager_CheckPointReset;
    }

    void OnDisable()
    {
        SaveManager.checkPointReset -= SaveManager_CheckPointReset;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(!activated)
        {
            if (other.GetComponent<Refugee_AI>() != null)
            {
                presentRefugees.Add(other.gameObject);
            }

            if (presentRefugees.Count == totalRefugees)
            {
                Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, transform);
                activated = true;
            }
        }
        else
        {
            Debug.Log("GatherRefugees trying to activate when it shouldn't");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving refugees are removed even after activation, so the count stays current when the
        // trigger is re-armed.
        if (other.GetComponent<Refugee_AI>() != null)
        {
            presentRefugees.Remove(other.gameObject);
        }
    }


    private void SaveManager_CheckPointReset()
    {
        activated = false;
    }
}
