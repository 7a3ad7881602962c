/*
 * A FloatingObject that, on entering a FloatingObjectBridge trigger, ignores ordinary float areas
 * and guides itself to one of the bridge's rest points instead. Once it drops to the bridge's
 * height it asks the bridge for the nearest rest point and floats at that point's height. It then
 * pushes horizontally toward the point, snaps into place within 0.1 units and reports to the
 * bridge. Sinking is cancelled for these pieces. Leaving the bridge or resetting clears the
 * bridge, target and placement, and SetPuzzleReferences restores a placed piece from saved IDs.
 */
using UnityEngine;

public class FloatingObject_BridgePiece : FloatingObject
{
    private FloatingObjectBridge m_myFloatingObjectBridge;
    public FloatingObjectBridge myFloatingObjectBridge
    {
        get { return m_myFloatingObjectBridge; }
        protected set { m_myFloatingObjectBridge = value; }
    }

    private Saveable m_targetPoint;
    public Saveable targetPoint
    {
        get { return m_targetPoint; }
        protected set { m_targetPoint = value; }
    }

    private Vector3 targetPosition;
    private Vector3 targetVector;
    /// <summary>
    /// Stops all steering. It is set on arrival or when the piece is restored from saved IDs.
    /// </summary>
    private bool inPosition;

    protected override void Update()
    {
        if(myFloatingObjectBridge != null)
        {
            if(myRigidbody != null && !inPosition)
            {
                if(targetPoint == null)
                {
                    // The target is chosen only after the piece has dropped to the bridge's
                    // height.
                    if(myRigidbody.transform.position.y <= myFloatingObjectBridge.transform.position.y)
                    {
                        targetPoint = myFloatingObjectBridge.GetNearestRestPoint(myRigidbody.transform.position);

                        if(targetPoint == null)
                        {
                            // With no rest point returned, the piece forgets the bridge and uses
                            // the ordinary float behaviour on later frames.
                            ResetBridgeStatus();
                            return;
                        }

                        UpdateFloatInfo();
                    }
                }
                else
                {
                    targetPosition = targetPoint.transform.position;
                    // Keeping the piece's own height makes the push purely horizontal.
                    targetPosition.y = myRigidbody.transform.position.y;

                    targetVector = (targetPosition - myRigidbody.transform.position).normalized;

                    myRigidbody.AddForce(targetVector * floatSpeed, ForceMode.Acceleration);

                    // For example, at 0.08 units from the target the piece is moved exactly onto
                    // it and steering ends.
                    if(Vector3.Distance(myRigidbody.transform.position, targetPosition) < 0.1)
                    {
                        myRigidbody.transform.position = targetPosition;
                        inPosition = true;
                        myFloatingObjectBridge.BarrelInPosition(targetPoint);
                    }
                }
            }
        }
        else
        {
            base.Update();
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        if(debug) { Debug.Log("FloatingObject_OMCBarrelPuzzle.OnTriggerEnter(" + other.name + ")"); }

        //if we're not near a target point, check if this is a custom float volume
        if(myFloatingObjectBridge == null)
        {
            myFloatingObjectBridge = other.GetComponent(typeof(FloatingObjectBridge)) as FloatingObjectBridge;
        }

        //if this is not a custom float volume
        if(myFloatingObjectBridge == null)
        {
            //use the base trigger behaviour
            base.OnTriggerEnter(other);
        }
    }

    protected override void OnTriggerExit(Collider other)
    {
        if(debug) { Debug.Log("FloatingObject_OMCBarrelPuzzle.OnTriggerExit(" + other.name + ")"); }

        //if we're in range, check if we're trigger exiting our bridge
        if(myFloatingObjectBridge != null && myFloatingObjectBridge == other.GetComponent(typeof(FloatingObjectBridge)) as FloatingObjectBridge)
        {
            ResetBridgeStatus();
        }
        //if we're not in range with any bridge, use the base
        if(myFloatingObjectBridge == null)
        {
            //use the base trigger behaviour
            base.OnTriggerExit(other);
        }
    }

    protected override void UpdateFloatInfo()
    {
        // The target's height plus the bridge offset replaces the averaged area values.
        // StartFloating restarts the sink timer, so it is stopped straight after to keep pieces
        // afloat.
        if(myFloatingObjectBridge != null && targetPoint != null)
        {
            floatHeight = targetPoint.transform.position.y + myFloatingObjectBridge.heightOffset;
            floatSpeed = myFloatingObjectBridge.speed;

            StartFloating();
            StopSinkingProcess();
            return;
        }
        
        base.UpdateFloatInfo();
    }

    public override void ResetFloating()
    {
        base.ResetFloating();

        ResetBridgeStatus();
    }

    protected void ResetBridgeStatus()
    {
        myFloatingObjectBridge = null;
        targetPoint = null;
        inPosition = false;
    }

    public void SetPuzzleReferences(string bridgeID, string targetID)
    {
        Object[] bridges = FindObjectsOfType(typeof(FloatingObjectBridge));
        FloatingObjectBridge bridge = null;
        
        // Bridges are matched by their Saveable uniqueId. If none matches, nothing changes.
        for(int a = 0; a < bridges.Length; a++)
        {
            bridge = bridges[a] as FloatingObjectBridge;
            
            if(bridge != null && bridge.mySaveable != null && bridge.mySaveable.uniqueId == bridgeID)
            {
                myFloatingObjectBridge = bridge;
                targetPoint = myFloatingObjectBridge.GetTargetByID(targetID);
                // Marked in position at once so Update does not steer the restored piece.
                inPosition = true;
                UpdateFloatInfo();
                return;
            }
        }
    }
}
