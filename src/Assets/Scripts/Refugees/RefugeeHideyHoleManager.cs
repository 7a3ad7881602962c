/*
 * Keeps the linked refugee's hidingLocations list in step with trigger contact: objects tagged
 * "HideyHole" are added on entering this trigger and every copy is removed on exit. Nothing
 * happens while myRefugee is unset.
 */
using UnityEngine;

public class RefugeeHideyHoleManager : MonoBehaviour
{
    public Refugee myRefugee;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "HideyHole" && myRefugee != null)
        {
            myRefugee.hidingLocations.Add(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "HideyHole" && myRefugee != null)
        {
            RemoveHideyHoles(other.gameObject);
        }
    }

    private void RemoveHideyHoles(GameObject removeMe)
    {
        // Walks backward so RemoveAt does not shift entries not yet checked.
        for (int i = myRefugee.hidingLocations.Count - 1; i >= 0; i--)
        {
            if (myRefugee.hidingLocations[i] == removeMe)
            {
                myRefugee.hidingLocations.RemoveAt(i);
            }
        }
    }

}
