/*
 * Each physics step pushes the rigidbody up at an offset point, harder the further that point sits
 * below waterLevel + floatHeight.
 */
using UnityEngine;

// Buoyancy: while enabled, lifts the rigidbody toward the water level and damps its bobbing.
public class FloatingPhysicSystem : MonoBehaviour
{
    public float waterLevel;
    public float floatHeight = 1f;
    public float bounceDamp = 0.05f;
    public Vector3 buoyancyCentreOffset;

    private Rigidbody myRigidbody;

    private void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        Vector3 actionPoint = transform.position + transform.TransformDirection(buoyancyCentreOffset);
        // With waterLevel 0 and floatHeight 1, a point at y 0.5 gives 0.5, while one at y 1 or
        // higher gives 0 or less and no force.
        float forceFactor = 1f - ((actionPoint.y - waterLevel) / floatHeight);
        if (forceFactor > 0f)
        {
            Vector3 uplift = -Physics.gravity * (forceFactor - myRigidbody.velocity.y * bounceDamp);
            myRigidbody.AddForceAtPosition(uplift, actionPoint, ForceMode.Force);
        }
    }
}
