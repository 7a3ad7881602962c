/*
 * Throws a physics object in the direction the main camera faces. UseAbility only sets a
 * visualization flag, and only when there is no slingshot or it is inactive. EndAbility clears the
 * flag and, under the same slingshot condition, spawns the prefab at startOffset rotated into this
 * object's frame, facing the camera's way, then pushes it forward with throwForce.
 */
using UnityEngine;

public class ThrowDistraction : PlayerAbility
{
    public GameObject thrownObjectPrefab;
    public Vector3 startOffset;
    public float throwForce;
    public Slingshot mySlingshot;

    Camera mainCamera;

    bool showVisualization;

    protected override void Start()
    {
        base.Start();
        mainCamera = Camera.main;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void UseAbility()
    {
        if(!mySlingshot || !mySlingshot.slingshotActive)
        {
            showVisualization = true;
        }
    }

    protected override void EndAbility()
    {
        showVisualization = false;
        if(mainCamera != null && thrownObjectPrefab != null)
        {
            if(!mySlingshot || !mySlingshot.slingshotActive)
            {
                // The offset is turned into world space by this object's rotation only: offset (0,
                // 1, 1) puts the spawn point one unit up and one unit ahead of the object.
                GameObject instantiatedObject = Instantiate(thrownObjectPrefab, transform.position + transform.rotation * startOffset, mainCamera.transform.rotation);

                if(instantiatedObject != null)
                {
                    Rigidbody instantiatedRigidbody = instantiatedObject.GetComponent(typeof(Rigidbody)) as Rigidbody;
                    if(instantiatedRigidbody != null)
                    {
                        // A single AddForce with the default force mode, so the resulting speed
                        // depends on the body's mass.
                        instantiatedRigidbody.AddForce(instantiatedObject.transform.forward * throwForce);
                    }
                }
            }
        }
    }

}
