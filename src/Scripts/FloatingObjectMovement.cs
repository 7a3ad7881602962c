/*
 * Moves the object freely from the keyboard. Q and E turn it about its local up axis at
 * rotationSpeed degrees per second, W/S and A/D move it along its own forward and right axes, and
 * R and F move it along its own up axis. Scaling by Time.deltaTime keeps speeds per second
 * whatever the frame rate, and holding opposite keys cancels out. The transform is set directly
 * without physics, so colliders do not stop the object.
 */
using UnityEngine;

public class FloatingObjectMovement : MonoBehaviour
{
    public float rotationSpeed = 100f;

    public float horizontalMovementSpeed = 10f;
    public float verticalMovementSpeed = 5f;

    void Start()
    {
       
    }

    void Update()
    {
        if(Input.GetKey(KeyCode.Q))
        {
            // Multiplying on the right applies the turn in local space, so a tilted object still
            // turns around its own up axis.
            transform.localRotation *= Quaternion.AngleAxis(-1f * rotationSpeed * Time.deltaTime, Vector3.up);
        }
        if (Input.GetKey(KeyCode.E))
        {
            transform.localRotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, Vector3.up);
        }

        if (Input.GetKey(KeyCode.A))
        {
            transform.position +=  transform.right * -1f *horizontalMovementSpeed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.D))
        {
            transform.position += transform.right * horizontalMovementSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward * horizontalMovementSpeed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S))
        {
            transform.position += transform.forward * -1f * horizontalMovementSpeed * Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.R))
        {
            transform.position += transform.up * verticalMovementSpeed * Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.F))
        {
            transform.position += transform.up * -1f * verticalMovementSpeed * Time.deltaTime;
        }
    }
}
