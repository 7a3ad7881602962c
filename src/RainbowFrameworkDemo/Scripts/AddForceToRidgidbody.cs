/*
 * When a collider enters the trigger, the Rigidbody on its GameObject, if there is one, gets
 * forceDirection as an impulse.
 */
using UnityEngine;

public class AddForceToRidgidbody : MonoBehaviour
{
    public Vector3 forceDirection;
    Vector3 storedDirection;

    public GameObject directionHelper;

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody otherRigidbody = other.gameObject.GetComponent<Rigidbody>();
        if (otherRigidbody != null)
        {
            // Impulse applies the vector as an instant velocity change, so its length sets the
            // strength.
            otherRigidbody.AddForce(forceDirection, ForceMode.Impulse);
        }
    }
}
