/*
 * Destroys objectToRemove when a collider tagged CheckTrigger enters this trigger, doing nothing
 * once it is gone; Start and Update are empty.
 */
using UnityEngine;

public class DeleteGameObjectByTagTriggered : MonoBehaviour
{
    public string CheckTrigger = "Player";
    public GameObject objectToRemove;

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
            if (objectToRemove != null)
            {
                Destroy(objectToRemove);
            }
        }
    }
}
