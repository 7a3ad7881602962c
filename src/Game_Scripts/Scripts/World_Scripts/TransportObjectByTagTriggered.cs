/*
 * Moves the transform of any collider tagged CheckTrigger that enters this trigger to teleportTo's
 * position; Start and Update do nothing.
 */
using UnityEngine;

public class TransportObjectByTagTriggered : MonoBehaviour
{
    public string CheckTrigger = "Player";
    public GameObject teleportTo;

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
            other.transform.position = teleportTo.transform.position;
        }
    }
}
