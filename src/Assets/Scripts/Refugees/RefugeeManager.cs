/*
 * Central store for refugee waypoints and the scene's refugee list. AddNewWaypoint snaps a
 * requested spot to the navmesh and checks that some active refugee can path there. It then
 * instantiates the waypoint prefab, stores it in refugeeWaypoints, raises the static
 * newRefugeeWaypoint event and registers an icon with WorldspaceIconManager. Waypoints leave the
 * list through RemoveWaypoint, through Refugee events when an ingredient is gathered or every
 * active refugee has used a waypoint, or all at once through ClearAllWaypoints on checkpoint
 * reset, finished cinematic, player capture or scene change. Rescue status lives in LevelManager
 * flags named after RefugeeID values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using UnityEngine.AI;

/// <summary>
/// A negative order makes Unity run this component's OnEnable, Start and Update before components
/// left on the default order of zero.
/// </summary>
[DefaultExecutionOrder(-200)]
public class RefugeeManager : Singleton<RefugeeManager>
{
    protected RefugeeManager() { }

    public enum RefugeeBehaviours
    {
        none,
        SelectNextWaypoint,
        setTravelTarget,
        travelToTarget,
        Waiting,
        GoToIngredient,
        CollectIngredient,
        Hide,
        Captured,
        ResetAI,
        GetOnPlatform,
        RidePlatform,
        GetOffPlatform
    }

    public enum NavigationSpeed
    {
        Stationary,
        Slow,
        Regular,
        Fast
    }

    public enum RefugeeState
    {
        none,
        Hide,
        WaypointWaiting,
        FollowingWaypoint,
        WaitingForPlayer,
        GatherIngredient,
        Captured,
        RidingPlatform
    }

    public enum WaypointType
    {
        Approach,
        Hide,
        Gather,
        RidePlatform,
        BuddyActivate,
        none
    }

    /// <summary>
    /// Each name is used, via ToString, as the LevelManager flag key for that refugee's rescue, so
    /// renaming a member changes which flag is read and written.
    /// </summary>
    public enum RefugeeID
    {
        refugee_Spouse,
        refugee_Albert,
        refugee_Generic1,
        refugee_Generic2,
        refugee_Generic3,
        refugee_Generic4
    }

    public bool debug;
    /// <summary>
    /// Set once Init has created the waypoint list and rescued the spouse and Albert; RefugeeParty
    /// will not pick waypoints until it is true.
    /// </summary>
    public bool initialized;
    public delegate void NewRefugeeWaypoint(RefugeeWaypoint newWaypoint);
    /// <summary>
    /// Static, so listeners subscribe without a manager reference; it is raised with the waypoint
    /// just appended to refugeeWaypoints.
    /// </summary>
    public static event NewRefugeeWaypoint newRefugeeWaypoint;
    public List<RefugeeWaypoint> refugeeWaypoints;
    public GameObject waypointPrefab;
    public Transform waypointParentObject;
    /// <summary>
    /// Maximum distance NavMesh.SamplePosition searches from a requested point for a spot on the
    /// navmesh.
    /// </summary>
    public float navMeshSampleDistance;
    /// <summary>
    /// Rebuilt from active Refugee objects on enable and on scene change; RefugeeActive can append
    /// more.
    /// </summary>
    public List<Refugee> refugees;

    //Subscribe to all events
    private void OnEnable()
    {
        //Add event subscriptions
        CapturePlayer.playerCaptured += CapturePlayer_playerCaptured;
        Refugee.refugeeGatheredIngredient += RefugeeGatheredIngredient;
        Refugee.refugeeReachedWaypoint += RefugeeReachedWaypoint;
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        SaveManager.checkPointReset += CheckPointReset;
        PlayCinematic.cinematicCompleted += CinematicCompleted;
        //Set up refugee list.
        if (refugees != null)
        {
            refugees.Clear();
        }
        refugees = new List<Refugee>(FindObjectsOfType<Refugee>());
    }

    private void OnDisable()
    {
        //Remove the event subscriptions
        CapturePlayer.playerCaptured -= CapturePlayer_playerCaptured;
        Refugee.refugeeGatheredIngredient -= RefugeeGatheredIngredient;
        Refugee.refugeeReachedWaypoint -= RefugeeReachedWaypoint;
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        SaveManager.checkPointReset -= CheckPointReset;
        PlayCinematic.cinematicCompleted -= CinematicCompleted;
    }

    /// <summary>
    /// Checkpoint reset, cinematic end and player capture all discard every waypoint rather than
    /// keep a partial route.
    /// </summary>
    private void CheckPointReset()
    {
        ClearAllWaypoints();
    }

    private void CinematicCompleted()
    {
        ClearAllWaypoints();
    }

    private void CapturePlayer_playerCaptured(GameObject capturedBy, GameObject playerObject)
    {
        ClearAllWaypoints();
    }

    /// <summary>
    /// Removes every entry equal to the gathered waypoint, scanning backward so RemoveAt leaves
    /// unchecked indices intact; RemoveWaypoint also destroys the object and its icon.
    /// </summary>
    private void RefugeeGatheredIngredient(RefugeeWaypoint ingredientWaypoint)
    {
        for (int i = refugeeWaypoints.Count - 1; i >= 0; i--)
        {
            if (refugeeWaypoints[i] == ingredientWaypoint)
            {
                RemoveWaypoint(i);
            }
        }
    }

    private void RefugeeReachedWaypoint(RefugeeWaypoint waypointReached)
    {
        if (refugeeWaypoints == null)
        {
            refugeeWaypoints = new List<RefugeeWaypoint>();
        }
        // Buddy-activate and platform waypoints stay in place however many refugees reach them.
        if (waypointReached.myWaypointType != WaypointType.BuddyActivate && waypointReached.myWaypointType != WaypointType.RidePlatform)
        {
            //Check each refugee.  If all have the waypoint in their "used" list as activated, remove it from the refugee manager and from the game.
            bool allRefugeesReached = true;
            for (int i = 0; i < refugees.Count; i++)
            {
                // Inactive refugees are not checked, so a waypoint used by every active refugee is
                // removed even if disabled ones never reached it.
                if (refugees[i].gameObject.activeInHierarchy && !refugees[i].UsedWaypoint(waypointReached))
                {
                    allRefugeesReached = false;
                }
            }
            if (allRefugeesReached)
            {
                // Each refugee forgets the waypoint before it is destroyed, so no used list keeps
                // a reference to it.
                foreach (Refugee r in refugees)
                {
                    r.RemoveUsedWaypoint(waypointReached);
                }
                for (int i = refugeeWaypoints.Count - 1; i >= 0; i--)
                {
                    if (refugeeWaypoints[i] == waypointReached)
                    {
                        RemoveWaypoint(i);
                    }
                }
                Destroy(waypointReached.gameObject);
            }
        }
    }

    /// <summary>
    /// Both scene arguments are ignored; the refugee list is rescanned and all waypoints are
    /// dropped.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        //Set up refugee list.
        if (refugees != null)
        {
            refugees.Clear();
        }
        refugees = new List<Refugee>(FindObjectsOfType<Refugee>());
        ClearAllWaypoints();
    }

    // Start is called before the first frame update
    void Start()
    {

        if (waypointPrefab == null)
        {
            if (debug)
            {
                Debug.LogWarning("Refugee Manager waypoint prefab is null.  Cannot create refugee waypoints!", this);
            }
        }
        else
        {
            Init();
        }

    }

    private void Init()
    {
        // The initialized guard makes repeated calls, such as the one at the start of every
        // AddNewWaypoint, do nothing after the first.
        if (!initialized)
        {
            if (refugeeWaypoints == null)
            {
                refugeeWaypoints = new List<RefugeeWaypoint>();
            }
            // The spouse and Albert count as rescued from the start; RescueRefugee bumps
            // refugee_total only if the flag was not already set.
            RescueRefugee(RefugeeID.refugee_Spouse);
            RescueRefugee(RefugeeID.refugee_Albert);
            initialized = true;
        }
    }

    public void AddNewWaypoint(Vector3 newWaypoint, WaypointType newType)
    {
        AddNewWaypoint(newWaypoint, newType, null);
    }

    /// <summary>
    /// If the navmesh sample finds no spot, nothing happens and no message is shown; if a spot is
    /// found but no active refugee can path there, a dialog explains that the location is
    /// unreachable.
    /// </summary>
    public void AddNewWaypoint(Vector3 newWaypoint, WaypointType newType, Item waypointItem)
    {
        //Make sure we've initialized.
        Init();

        if (debug)
        {
            Debug.Log("RefugeeManager.AddNewWaypoint(" + newWaypoint + ", " + newType + ", " + ((waypointItem != null) ? "Item(" + waypointItem.name + ")" : "null_item") + ")", this);
            Debug.DrawLine(newWaypoint, newWaypoint + Vector3.up, Color.white, 5);
        }

        //Sample the navmesh at the new location to put the icon on a "real" spot that the refugees can navigate.
        if (NavMesh.SamplePosition(newWaypoint, out NavMeshHit hit, navMeshSampleDistance, 1))
        {
            //Verify that a path exists between each refugee and the waypoint.  If none can reach it, don't put the waypoint in.
            if (RefugeeCanReachWaypoint(hit.position))
            {
                //Instantiate a new waypoint.
                RefugeeWaypoint newRW = Instantiate(waypointPrefab, hit.position, Quaternion.identity, waypointParentObject).GetComponent<RefugeeWaypoint>();
                if (newRW != null)
                {
                    //Store data.
                    newRW.myWaypointType = newType;
                    newRW.itemAtWaypoint = waypointItem;

                    //Add the waypoint position to the list.
                    refugeeWaypoints.Add(newRW);

                    //If this is a new ingredient waypoint, notify all that can pick it up.
                    if (newRefugeeWaypoint != null)
                    {
                        // The last element is the waypoint just added, so listeners such as
                        // RefugeeParty receive newRW.
                        newRefugeeWaypoint(refugeeWaypoints[refugeeWaypoints.Count - 1]);
                    }

                    //Add waypoint to the list of waypoints that the world space icon manager keeps track of.
                    WorldspaceIconManager.instance.AddRefugeeWaypoint(newRW.transform);

                    if (debug)
                    {
                        Debug.Log("New refugee waypoint put at " + newRW.transform.position);
                        Debug.DrawLine(newRW.transform.position, newRW.transform.position + Vector3.up, Color.yellow, 5);
                    }
                }
            }
            else
            {
                DialogBox.instance.NewDialog("The location is unreachable, there must be something blocking the path.");
            }
        }
    }

    /// <summary>
    /// Returns true if at least one active refugee has a complete path, so one reachable refugee is
    /// enough; with no active refugees it returns false. A single NavMeshPath is reused for every
    /// check.
    /// </summary>
    private bool RefugeeCanReachWaypoint(Vector3 waypoint)
    {
        bool refugeeCanTravel = false;
        NavMeshPath checkPath = new NavMeshPath();
        foreach (Refugee r in refugees)
        {
            if (r.gameObject.activeInHierarchy)
            {
                NavMesh.CalculatePath(r.transform.position, waypoint, NavMesh.AllAreas, checkPath);
                Debug.Log("checkPath.status: " + checkPath.status);
                if (checkPath.status == NavMeshPathStatus.PathComplete)
                {
                    refugeeCanTravel = true;
                }
            }
        }
        return refugeeCanTravel;
    }

    /// <summary>
    /// Registers a waypoint created elsewhere: it is listed, announced and given an icon, but its
    /// type and item stay as already set on the object.
    /// </summary>
    public void AddExistingWaypoint(RefugeeWaypoint rw)
    {
        if (rw != null)
        {
            //Add the waypoint position to the list.
            refugeeWaypoints.Add(rw);

            //If this is a new ingredient waypoint, notify all that can pick it up.
            if (newRefugeeWaypoint != null)
            {
                newRefugeeWaypoint(refugeeWaypoints[refugeeWaypoints.Count - 1]);
            }

            //Add waypoint to the list of waypoints that the world space icon manager keeps track of.
            WorldspaceIconManager.instance.AddRefugeeWaypoint(rw.transform);
        }
    }

    /// <summary>
    /// Out-of-range indices, including the -1 RefugeeParty uses for no target, are ignored.
    /// RemoveAt shifts each later waypoint down one index, so indices callers hold past idx then
    /// name the next entry on.
    /// </summary>
    public void RemoveWaypoint(int idx)
    {
        if (debug)
        {
            Debug.Log("RefugeeWaypointManager.RemoveWaypoint(" + idx + ")");
        }
        if (idx >= 0 && idx < refugeeWaypoints.Count)
        {
            WorldspaceIconManager.instance.RemoveRefugeeWaypoint(refugeeWaypoints[idx].transform);
            Destroy(refugeeWaypoints[idx].gameObject);
            refugeeWaypoints.RemoveAt(idx);
        }
    }

    /// <summary>
    /// Returns Vector3.zero for an invalid index; RefugeeParty treats a zero position as no
    /// waypoint.
    /// </summary>
    public Vector3 GetWaypointPosition(int idx)
    {
        if (idx >= 0 && idx < refugeeWaypoints.Count)
        {
            return refugeeWaypoints[idx].transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Each icon is unregistered and each object destroyed inside the loop, then the list is
    /// emptied in one step, since removing items during a foreach over a List throws.
    /// </summary>
    public void ClearAllWaypoints()
    {
        foreach (RefugeeWaypoint w in refugeeWaypoints)
        {
            WorldspaceIconManager.instance.RemoveRefugeeWaypoint(w.transform);
            Destroy(w.gameObject);
        }
        refugeeWaypoints.Clear();
    }

    /// <summary>
    /// Example: the first call for refugee_Generic1 sets that flag true and adds 1 to
    /// refugee_total; later calls change nothing.
    /// </summary>
    public void RescueRefugee(RefugeeID refugeeID)
    {
        if (!IsRefugeeRescued(refugeeID))
        {
            LevelManager.instance.SetLevelFlag(refugeeID.ToString(), true);
            LevelManager.instance.ModifyLevelFlag("refugee_total", 1);
        }
    }

    public bool IsRefugeeRescued(RefugeeID refugeeID)
    {
        return LevelManager.instance.GetLevelFlagAsBool(refugeeID.ToString());
    }

    /// <summary>
    /// Returns false if the refugee is already listed; otherwise appends it and returns true, so
    /// this path lists a refugee at most once.
    /// </summary>
    public bool RefugeeActive(Refugee newRefugee)
    {
        for (int i = 0; i < refugees.Count; i++)
        {
            if (refugees[i] == newRefugee)
            {
                return false;
            }
        }

        refugees.Add(newRefugee);
        return true;
    }
}
