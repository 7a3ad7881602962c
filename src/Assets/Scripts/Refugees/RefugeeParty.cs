/*
 * Moves the refugee party's NavMeshAgent along RefugeeManager's waypoints, each time choosing the
 * first listed waypoint within sight. Update treats getting within waypointReachedDistance of the
 * agent's destination as arrival: it removes the current waypoint through the manager and picks
 * the next. A keybind toggles between WaitingForPlayer, which stops the agent, and resuming.
 * Prison events and the manager's new-waypoint event work on the same state and
 * currentWaypointIDX, where -1 means no target.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class RefugeeParty : MonoBehaviour
{
    public bool debug;
    /// <summary>
    /// WaitingForPlayer blocks automatic advancing in Update and in the new-waypoint handler; only
    /// the keybind branch in Update can leave it.
    /// </summary>
    public RefugeeManager.RefugeeState currentRefugeeState;
    public float maxSightDistance;
    public LayerMask sightLayerMask;
    public float waypointReachedDistance;
    public NavMeshAgent myNavMeshAgent;
    /// <summary>
    /// Index of the current target in the manager's refugeeWaypoints, or -1; RemoveWaypoint ignores
    /// -1.
    /// </summary>
    public int currentWaypointIDX;
    public Transform baseRefugeeObject;
    public Vector3 initialBasePosition;
    public string waitContinueKey;

    // Subscribe to all events
    void OnEnable()
    {
        RefugeeManager.newRefugeeWaypoint += RefugeeManager_newRefugeeWaypoint;
        RatPrison.playerInPrison += RatPrison_playerInPrison;
        RatPrison.refugeeInPrison += RatPrison_refugeeInPrison;
    }

    void OnDisable()
    {
        RefugeeManager.newRefugeeWaypoint -= RefugeeManager_newRefugeeWaypoint;
        RatPrison.playerInPrison -= RatPrison_playerInPrison;
        RatPrison.refugeeInPrison -= RatPrison_refugeeInPrison;
    }

    private void RefugeeManager_newRefugeeWaypoint(RefugeeWaypoint newWaypoint)
    {
        //Check to see if we just finished a waypoint we were heading towards.
        if (debug)
        {
            Debug.Log("RefugeeParty.NewWaypoint(" + newWaypoint + ")", newWaypoint);
        }
        if (myNavMeshAgent != null)
        {
            if (debug)
            {
                Debug.Log("Distance to current destination: " + Vector3.Distance(transform.position, myNavMeshAgent.destination));
            }
            // Only an idle party, already at its destination, reacts at once; a moving party keeps
            // its target and considers the new waypoint when it next arrives.
            if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < waypointReachedDistance && currentRefugeeState != RefugeeManager.RefugeeState.WaitingForPlayer)
            {
                NextWaypoint();
            }
        }
    }

    private void RatPrison_playerInPrison(GameObject prisonObject, GameObject playerObject)
    {
        if (debug)
        {
            Debug.Log("RefugeeParty.RatPrison_playerInPrison(" + prisonObject.name + ", " + playerObject.name + ")", this);
        }
        // Both prison events stop the party in place: all waypoints are cleared, the target is
        // dropped and the agent's destination is set to its own position.
        Singleton<RefugeeManager>.instance.ClearAllWaypoints();
        currentWaypointIDX = -1;
        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.destination = transform.position;
        }
        currentRefugeeState = RefugeeManager.RefugeeState.WaitingForPlayer;
    }

    private void RatPrison_refugeeInPrison(GameObject prisonObject, GameObject refugeeObject)
    {
        if (debug)
        {
            Debug.Log("RefugeeParty.RatPrison_refugeeInPrison(" + prisonObject.name + ", " + refugeeObject.name + ")", this);
            Debug.Log("Refugee Party now at position " + transform.position, this);
            // With debug on, Debug.Break pauses the editor so the position logged above can be
            // inspected.
            Debug.Break();
        }
        Singleton<RefugeeManager>.instance.ClearAllWaypoints();
        currentWaypointIDX = -1;
        if (myNavMeshAgent != null)
        {
            // Warp places the agent at the transform's position without pathing, so the agent
            // matches where the party now is before its destination is pinned there.
            myNavMeshAgent.Warp(transform.position);
            myNavMeshAgent.destination = transform.position;
        }
        currentRefugeeState = RefugeeManager.RefugeeState.WaitingForPlayer;
    }

    // Start is called before the first frame update
    void Start()
    {
        // A destination at the party's own position counts as arrival, so the first Update calls
        // NextWaypoint unless the party is waiting.
        currentWaypointIDX = -1;
        if (myNavMeshAgent != null)
        {
            myNavMeshAgent.destination = transform.position;
        }
        if (baseRefugeeObject != null)
        {
            initialBasePosition = baseRefugeeObject.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While no waypoint is visible the destination stays put and this check holds every frame,
        // so NextWaypoint keeps retrying; RemoveWaypoint with -1 does nothing.
        if (Vector3.Distance(transform.position, myNavMeshAgent.destination) < waypointReachedDistance && currentRefugeeState != RefugeeManager.RefugeeState.WaitingForPlayer)
        {
            Singleton<RefugeeManager>.instance.RemoveWaypoint(currentWaypointIDX);
            NextWaypoint();
        }
        // From WaitingForPlayer the keybind resumes through NextWaypoint; from any other state it
        // drops the target and stops the agent where it stands.
        if (Singleton<KeybindsManager>.instance.GetButtonDown("WaitContinueRefugeeParty"))
        {
            if (currentRefugeeState == RefugeeManager.RefugeeState.WaitingForPlayer)
            {
                if (debug)
                {
                    Debug.Log("Party continuing", this);
                }
                NextWaypoint();
            }
            else
            {
                if (debug)
                {
                    Debug.Log("Party waiting on player", this);
                }
                currentRefugeeState = RefugeeManager.RefugeeState.WaitingForPlayer;
                currentWaypointIDX = -1;
                if (myNavMeshAgent != null)
                {
                    myNavMeshAgent.SetDestination(transform.position);
                }
            }
        }

    }

    private void NextWaypoint()
    {
        if (debug)
        {
            Debug.Log("RefugeeParty.NextWaypoint()");
        }
        RefugeeManager manager = Singleton<RefugeeManager>.instance;
        if (manager.initialized)
        {
            // Reset first so that, if no waypoint is visible, the party ends in WaypointWaiting
            // with no index.
            currentWaypointIDX = -1;
            currentRefugeeState = RefugeeManager.RefugeeState.WaypointWaiting;
            //Step through all waypoints in the manager until we find one that we can see.  Go to that one.
            for (int i = 0; i < manager.refugeeWaypoints.Count; i++)
            {
                // List order, not distance, decides: with waypoint 0 out of sight and waypoint 1
                // visible, the party heads to 1. A waypoint exactly at the world origin is skipped
                // like an invalid index.
                Vector3 waypoint = manager.GetWaypointPosition(i);
                if (waypoint != Vector3.zero)
                {
                    if (CheckIfWaypointVisible(waypoint))
                    {
                        currentWaypointIDX = i;
                        currentRefugeeState = RefugeeManager.RefugeeState.FollowingWaypoint;
                        if (myNavMeshAgent != null)
                        {
                            myNavMeshAgent.destination = waypoint;
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Visible means within maxSightDistance with no collider on sightLayerMask in between.
    /// Example: with maxSightDistance 20, a waypoint 25 units away is rejected without a raycast,
    /// while one 10 away is visible only if a 10-unit ray toward it hits nothing.
    /// </summary>
    private bool CheckIfWaypointVisible(Vector3 waypoint)
    {
        float distanceToWaypoint = Vector3.Distance(transform.position, waypoint);
        bool isVisible = false;
        RaycastHit hitRaycast = new RaycastHit();
        if (distanceToWaypoint <= maxSightDistance)
        {
            // The ray length is the exact distance, so colliders beyond the waypoint do not block
            // it.
            if (!Physics.Raycast(transform.position, waypoint - transform.position, out hitRaycast, distanceToWaypoint, sightLayerMask))
            {
                isVisible = true;
            }
            if (debug)
            {
                string debugOut = "Waypoint at " + waypoint + " is " + distanceToWaypoint + " units away and " + (isVisible ? "visible" : "not visible") + " from the refugee party's location.";
                if (hitRaycast.collider != null)
                {
                    debugOut += "\nDistance traveled to hit: " + hitRaycast.distance + ".  Oject hit is linked, name is: " + hitRaycast.collider.name + ".";
                }
                Debug.Log(debugOut, hitRaycast.collider != null ? hitRaycast.collider.gameObject : null);
            }
        }
        else
        {
            if (debug)
            {
                Debug.Log("Waypoint at " + waypoint + " is " + distanceToWaypoint + " units away and not visible from the refugee party's location.", hitRaycast.collider != null ? hitRaycast.collider.gameObject : null);
            }
        }
        return isVisible;
    }
}
