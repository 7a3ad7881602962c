/*
 * When a collider tagged CheckTrigger enters, swaps the active states of exactly two objects; any
 * other count only logs an error.
 */
using UnityEngine;

public class SwapGameObjectsByTagTriggered : MonoBehaviour
{
    public string CheckTrigger = "Player";
    public GameObject[] objectsToSwap;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == CheckTrigger)
        {
            if (objectsToSwap != null && objectsToSwap.Length == 2)
            {
                // Reads activeInHierarchy, so an inactive parent counts as off; the second takes
                // the first's old state, the first its opposite.
                bool storedFirst_State = objectsToSwap[0].activeInHierarchy;
                objectsToSwap[1].SetActive(objectsToSwap[0].activeInHierarchy);
                objectsToSwap[0].SetActive(!storedFirst_State);
            }
            else
            {
                Debug.LogError("Swap Game Objects only Works when two objects are added", gameObject);
            }
        }
    }
}
