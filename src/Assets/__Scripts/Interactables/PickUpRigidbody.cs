/*
 * A carried object. Interacting grabs it by parenting its rigidbody to the caller at a fixed local
 * pose with physics frozen, and interacting again releases it to its original parent. On release,
 * CheckGround measures the slope underneath: steep ground lets the body move freely, flatter
 * ground allows only vertical falling. Update then waits until the body has slept for
 * timeToDisablePhysics seconds, freezes it again and re-enables the off-mesh link hidden while it
 * is carried.
 */
using UnityEngine;
using UnityEngine.AI;

public class PickUpRigidbody : Interactable
{
	[Space(10)]
	public Rigidbody myRigidbody;

    public OffMeshLink myOffMeshLink;

    public Vector3 heldPosition;
    public Vector3 heldRotation;
    public float minGroundAngleForPhysics;

    public float timeToDisablePhysics;
    /// <summary>
    /// Decides whether the next interaction calls Grab or Release.
    /// </summary>
    protected bool held = false;
    /// <summary>
    /// Seconds the body has spent asleep with gravity on. It is reset only on release and when the
    /// threshold is reached, so separate sleep periods add up.
    /// </summary>
    float physicsEndTimer = 0;

    /// <summary>
    /// Angle in degrees between the ground normal and up, from the last CheckGround. If every cast
    /// misses, the previous value is kept.
    /// </summary>
    float groundSlopeAngle;
    Vector3 groundSlopeDir = Vector3.zero;

    /// <summary>
    /// Used only by the debug gizmo; CheckGround casts from whatever origin it is given.
    /// </summary>
    public float startDistanceFromBottom = 0.2f;
    public float sphereCastRadius = 0.25f;
    public float sphereCastDistance = 0.75f;
    [Header("Ground Check Settings")]
    public LayerMask castingMask;
    public float raycastLength = 0.75f;
    public Vector3 rayOriginOffset1 = new Vector3(-0.2f, 0, 0.16f);
    public Vector3 rayOriginOffset2 = new Vector3(0.2f, 0, -0.16f);


    Transform originalParent = null;


    protected override void Start()
    {
        base.Start();
        // The parent is captured here so Release can return the body to it, which means
        // myRigidbody must be assigned before Start.
        originalParent = myRigidbody.transform.parent;
    }

    protected virtual void Update()
    {
        if (myRigidbody != null && myRigidbody.useGravity && myRigidbody.IsSleeping())
        {
            // For example, with timeToDisablePhysics 2 the body must accumulate about 2 seconds of
            // sleeping frames before it is frozen.
            if (physicsEndTimer < timeToDisablePhysics)
            {
                physicsEndTimer += Time.deltaTime;
            }
            else
            {
                physicsEndTimer = 0;
                myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
                myRigidbody.useGravity = false;

                if (myOffMeshLink != null)
                {
                    myOffMeshLink.gameObject.SetActive(true);
                }
            }
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
	{
        if (myRigidbody != null)
        {
            if (held)
            {
                Release();
            }
            else
            {
                Grab(callerObject.transform);
            }
        }
	}

	void Grab(Transform newParent)
	{
        held = true;

        // Parenting to the caller makes the object follow it; heldPosition and heldRotation are in
        // the caller's local space.
        myRigidbody.transform.parent = newParent;
        myRigidbody.transform.localPosition = heldPosition;
        myRigidbody.transform.localEulerAngles = heldRotation;
        myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        myRigidbody.useGravity = false;

        if (myOffMeshLink != null)
        {
            myOffMeshLink.gameObject.SetActive(false);
        }

        // Hides the interact icon while the object is carried; Release shows it again.
        WorldspaceIconManager.instance.LeaveInteractRange(this);
    }

    void Release()
    {
        held = false;
        myRigidbody.transform.parent = originalParent;

        CheckGround(transform.position);

        // For example, with minGroundAngleForPhysics 10, a 25 degree slope frees all axes so the
        // body can roll or slide. A 5 degree slope freezes X and Z position and all rotation, so
        // it only drops straight down.
        if (groundSlopeAngle > minGroundAngleForPhysics)
        {
            myRigidbody.constraints = RigidbodyConstraints.None;
        }
        else
        {
            myRigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        }

        myRigidbody.useGravity = true;
        physicsEndTimer = 0;

        WorldspaceIconManager.instance.EnterInteractRange(this);
    }

    public void CheckGround(Vector3 origin)
    {
        if (debug) { Debug.Log("PickUpBarrel.CheckGround(" + origin +")", this); }

        RaycastHit hit;
        // The sphere cast uses castingMask, while the two raycasts below pass no mask and so use
        // the default raycast layers.
        if (Physics.SphereCast(origin, sphereCastRadius, Vector3.down, out hit, sphereCastDistance, castingMask))
        {
            if (debug) { Debug.Log("SphereCast hit", this); }

            groundSlopeAngle = Vector3.Angle(hit.normal, Vector3.up);

            // Crossing the normal with down gives a horizontal vector along the slope's contour.
            // Crossing that vector with the normal gives a direction in the surface plane that
            // runs up or down the slope. It is only logged in this class.
            Vector3 temp = Vector3.Cross(hit.normal, Vector3.down);
            groundSlopeDir = Vector3.Cross(temp, hit.normal);
        }


        RaycastHit hit2;
        RaycastHit hit3;


        if (Physics.Raycast(origin + rayOriginOffset1, Vector3.down, out hit2, raycastLength))
        {
            if (debug)
            {
                Debug.Log("Raycast 1 hit", this);
                Debug.DrawLine(origin + rayOriginOffset1, hit2.point, Color.red);
            }

            float slopeAngle2 = Vector3.Angle(hit2.normal, Vector3.up);

            if (Physics.Raycast(origin + rayOriginOffset2, Vector3.down, out hit3, raycastLength))
            {
                if (debug)
                {
                    Debug.Log("Raycast 2 hit", this);
                    Debug.DrawLine(origin + rayOriginOffset2, hit3.point, Color.red);
                }

                float slopeAngle3 = Vector3.Angle(hit3.normal, Vector3.up);

                // This method takes the middle value of the 3 slope angles found and uses that.
                // This way, if the angle of the floor slope changes drastically between the
                // calculated collision point and its suroundings, it is more stable
                float[] slopeAngleArray = { groundSlopeAngle, slopeAngle2, slopeAngle3 };
                // For example, angles 5, 30 and 7 sort to 5, 7, 30, and the middle value 7 is
                // kept, dropping the outlier.
                System.Array.Sort(slopeAngleArray);
                groundSlopeAngle = slopeAngleArray[1];
            }
            else
            {
                // This determines the middle value of sphereCast and first raycast,
                // avoiding out of bounds for third calculation
                float avg = (groundSlopeAngle + slopeAngle2) / 2;
                // For example, 10 and 20 give 15. If the sphere cast missed, the first term is the
                // value left from an earlier check.
                groundSlopeAngle = avg;
            }
        }

        if (debug) { Debug.Log("Ground check complete!\nGround Slope Angle: " + groundSlopeAngle + "\nGround Slope Direction: " + groundSlopeDir, this); }
    }

    void OnDrawGizmosSelected()
    {
        if (debug)
        {
            // Draws the sphere cast's start and end spheres, raised by startDistanceFromBottom,
            // only while debug is on and the object is selected.
            Vector3 spherecastOrigin = new Vector3(transform.position.x, transform.position.y + startDistanceFromBottom, transform.position.z);
            Vector3 spherecastCenter = new Vector3(transform.position.x, transform.position.y + startDistanceFromBottom - sphereCastDistance, transform.position.z);

            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(spherecastOrigin, sphereCastRadius);

            Gizmos.color = Color.gray;
            Gizmos.DrawWireSphere(spherecastCenter, sphereCastRadius);

            Gizmos.DrawLine(spherecastOrigin, spherecastCenter);
        }
    }
}
