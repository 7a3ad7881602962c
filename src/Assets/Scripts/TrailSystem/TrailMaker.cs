/*
 * Records the footsteps of a player or a rat as breadcrumbs on a Trail obtained from TrailManager,
 * and plays footstep audio that depends on the surface. Each footstep call that finds ground below
 * it works out a TerrainTags surface type through FootStepManager. From that type it updates the
 * audio group and the mover's speed modifier, and then, when the time throttle allows, adds a
 * breadcrumb and may spawn a scent print. Trigger zones that suppress or force tracks are counted,
 * and those counts decide whether the current trail is finalized or a new one is started. The
 * trail is also finalized when TrailManager raises releaseAllTrails, which this component listens
 * to only while enabled.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class TrailMaker : MonoBehaviour
{
    public bool debug;

    public TrailType myTrailType;

    private Trail myTrail;

    /// <summary>
    /// Counts of overlapping trigger zones. A positive no-trail count stops the trail only while no
    /// override zone is also overlapped.
    /// </summary>
    private int noTrailZones;
    private int makeTrailOverrideZones;

    /// <summary>
    /// Time in seconds; breadcrumbs closer together than this are skipped, though footstep audio
    /// still plays on every step.
    /// </summary>
    public float minTimeBetweenBreadcrumbs = 0.1f;

    /// <summary>
    /// A scent print spawns on every Nth breadcrumb whose scent modifier is positive; for example,
    /// 3 spawns one on the third, sixth and later matching breadcrumbs.
    /// </summary>
    public int scentPerNumFootstep = 1;
    public int footstepPerNumFootstep = 1;

    private Vector3 breadcrumbPosition;

    private Vector3 breadcrumbDirection;

    private RaycastHit groundHit;

    public LayerMask groundlayers;

    public float breadcrumbVerticalOffset;

    /// <summary>
    /// Tag of the collider hit on the previous footstep, so the surface is only looked up again for
    /// ordinary objects when the tag changes.
    /// </summary>
    private string lastTag;

    /// <summary>
    /// Current surface type, which drives the audio group, volume, speed modifier and the lifetimes
    /// of breadcrumbs and scent prints.
    /// </summary>
    private TerrainTags terrainTag;

    /// <summary>
    /// Time.time after which the next breadcrumb may be added; starting at 0 lets the first
    /// footstep add one at once.
    /// </summary>
    private float nextBreadcrumbTime;

    public string myFootStepAudioGroup;

    public PlayerMovement_Base thePlayerMov;

    public Base_AI theAI;

    public void OnEnable()
    {
        if (myTrailType == TrailType.Player)
        {
            if (thePlayerMov == null)
                thePlayerMov = GetComponent<PlayerMovement_Base>();
        }
        else if (myTrailType == TrailType.Rat)
        {
            // For rats the field is always replaced by the attached component, while the player
            // field is only looked up when it has not been assigned.
            theAI = GetComponent<Base_AI>();
        }

        
        // Unsubscribing in OnDisable means a disabled maker is not finalized by this event.
        TrailManager.releaseAllTrails += FinalizeTrail;
    }
    public void OnDisable()
    {
        TrailManager.releaseAllTrails -= FinalizeTrail;
    }
    // Start is called before the first frame update
    void Start()
    {
        nextBreadcrumbTime = 0;
        StartNewTrail();
    }


    /*
     * Trail Control
     */
    public void StartNewTrail()
    {
        if (debug)
        {
            Debug.Log("TrailMaker.StartNewtrail()" + myTrailType.ToString(), this);
        }
        // When the component is disabled, no trail is requested, and the CreateBreadcrumb call
        // below returns straight away for the same reason.
        if (this.enabled)
        {
            myTrail = TrailManager.instance.CreateNewTrail(myTrailType);
        }

        // We are creating a new trail, make sure we make a breadcrumb.
        CreateBreadcrumb();
    }
    public void FinalizeTrail()
    {
        if (debug)
        {
            Debug.Log("TrailMaker.FinalizeTrail()", this);
        }
        if (myTrail != null)
        {
            myTrail.FinalizeTrail();
            // Clearing the reference stops breadcrumbs from being added and lets UpdateTrailStatus
            // see that a new trail may be started.
            myTrail = null;
        }
    }

    /*
     * Visual/Sound Made
     */
    public void RightFootBreadcrumb()
    {
        // Both feet use the object's own position, so left and right steps give the same result.
        CreateBreadcrumb(transform.position);
    }
    public void LeftFootBreadcrumb()
    {
        CreateBreadcrumb(transform.position);
    }
    public void CreateBreadcrumb()
    {
        CreateBreadcrumb(transform.position);
    }

    protected void CreateBreadcrumb(Vector3 position)
    {
        if (!this.enabled)
        {
            return;
        }
        if (debug)
        {
            Debug.Log("TrailMaker.CreateBreadcrumb()", this);
        }
        // The ray starts 0.2 units above the position and is 1 unit long, so it finds ground up to
        // 0.8 units below, ignoring triggers. If the footstep manager is not initialised or
        // nothing is hit, no sound plays and no breadcrumb is added.
        if (FootStepManager.instance_Initialised && Physics.Raycast(new Ray(position + Vector3.up * 0.2f, Vector3.down), out groundHit, 1f, (int)groundlayers, QueryTriggerInteraction.Ignore))
        {
            string newTag = groundHit.collider.gameObject.tag;
            if(debug)
            {
                Debug.Log("Checking if I'm walking on a new surface type.\nTags " + lastTag + " -> " + newTag + "\nNew Type: " + (newTag != lastTag) + "\nRaycast hit object: " + groundHit.collider.name, groundHit.collider);
            }

            // Terrain can mix materials, so the surface is sampled at the position on every step,
            // even when the tag has not changed.
            if (newTag == "Terrain" || newTag == "WorldCreator")
            {
                TerrainTags newTerTag = FootStepManager.instance.GetTerrainTagForTerrainAt(position);
                if (debug)
                {
                    Debug.Log("Stepping on terrain, check surface type at location. \n Was stepping on: " + terrainTag.ToString() + "; Now stepping on: " + newTerTag.ToString(), this);
                }

                if (newTerTag != terrainTag)
                {
                    terrainTag = newTerTag;
                }
            }
            else if (newTag != lastTag)
            {
                // A tag that maps to the Terrain type falls back to sampling the terrain at the
                // position.
                terrainTag = FootStepManager.instance.GetTerrainTagForTag(newTag);
                if (terrainTag == TerrainTags.Terrain)
                {
                    terrainTag = FootStepManager.instance.GetTerrainTagForTerrainAt(position);
                }
            }
            lastTag = newTag;
            UpdateAudioGroup();
            UpdateSpeedModifier();

            if (!string.IsNullOrEmpty(myFootStepAudioGroup))
            {
                if (debug)
                {
                    Debug.Log("PLAY MASTER AUDIO GROUP!");
                }
                
                float vol = 1f;
                // Volume stays 1 for an AI or a scurrying player. Otherwise the level depends on
                // the surface and on whether the mode is anything other than Walking.
                if (thePlayerMov != null && thePlayerMov.currentMovementMode != PlayerMovement_Enum.MovementMode.Scurrying)
                {
                    vol = FootStepManager.instance.GetAudioLevelForTerrainTag(terrainTag, !(thePlayerMov.currentMovementMode == PlayerMovement_Enum.MovementMode.Walking));
                }
                MasterAudio.PlaySound3DAtVector3AndForget(myFootStepAudioGroup, position, vol);
            }
            
            if (myTrail != null && this.enabled && nextBreadcrumbTime < Time.time)
            {
                nextBreadcrumbTime = Time.time + minTimeBetweenBreadcrumbs;
                // Sneaking only counts while the player is grounded.
                bool sneaking = thePlayerMov != null && thePlayerMov.isGrounded && thePlayerMov.currentMovementMode == PlayerMovement_Enum.MovementMode.Sneaking;
                float breadcrumbModifier = FootStepManager.instance.GetBreadcrumbLifetimeModifierForTerrainTag(terrainTag, sneaking);
                float scentModifier = FootStepManager.instance.GetScentLifetimeModifierForTerrainTag(terrainTag);
                breadcrumbPosition = groundHit.point + groundHit.normal * breadcrumbVerticalOffset;
                // The cross product is perpendicular to both the normal and the object's right
                // axis, so it lies in the ground plane. LookRotation with the normal as up turns
                // it into the Euler angles stored as the direction.
                breadcrumbDirection = Vector3.Cross(groundHit.normal, transform.right);
                breadcrumbDirection = Quaternion.LookRotation(breadcrumbDirection, groundHit.normal).eulerAngles;
                AddBreadcrumb(breadcrumbPosition, breadcrumbDirection, breadcrumbModifier, scentModifier);
            }
        }
    }

    protected void AddBreadcrumb(Vector3 position, Vector3 direction, float breadcrumbModifier, float scentModifier)
    {
        if (debug)
        {
            Debug.Log("AddBreadcrumb(" + position.ToString() + ", " + breadcrumbModifier + ", " + scentModifier + ")", this);
        }
        // The breadcrumb is always added; the scent print below is extra.
        myTrail.AddBreadcrumb(position, direction, breadcrumbModifier);
        if (scentModifier > 0f && scentPrintPrefab != null)
        {
            currentScentPrint++;
            // The counter is reset after each spawn, so this test fires when it reaches
            // scentPerNumFootstep.
            if (currentScentPrint % scentPerNumFootstep == 0)
            {
                currentScentPrint = 0;
                GameObject newScent = Instantiate(scentPrintPrefab);
                newScent.transform.position = position;
                if (orientScentPrint)
                {
                    // Copies the maker's rotation, not the breadcrumb direction that was computed.
                    newScent.transform.eulerAngles = transform.eulerAngles;
                }
                ScentPrint npScript = newScent.GetComponent<ScentPrint>();
                if (npScript != null)
                {
                    if (debug)
                    {
                        Debug.Log("making new scent print", this);
                    }
                    // Scales the instance's printLifetime in place and copies the result into
                    // currentPrintLifetime; for example, 10 with a modifier of 0.5 sets both to 5.
                    npScript.currentPrintLifetime = npScript.printLifetime *= scentModifier;
                    if (myTrailType == TrailType.Rat)
                    {
                        npScript.ratPrint = true;
                    }
                }
            }
        }
    }

    /*
     * Trigger control
     */
    private void OnTriggerEnter(Collider other)
    {
        if (!enabled)
        {
            return;
        }
        switch (other.gameObject.tag)
        {
            case "Don'tLeaveTracks":
                noTrailZones++;
                break;
            case "LeaveTracksOverride":
                makeTrailOverrideZones++;
                break;
        }
        UpdateTrailStatus();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!enabled)
        {
            return;
        }
        string tag = other.gameObject.tag;
        switch (tag)
        {
            case "Don'tLeaveTracks":
                // Clamped at zero, so an exit without a matching enter cannot make the count
                // negative.
                noTrailZones = Mathf.Max(0, --noTrailZones);
                break;
            case "LeaveTracksOverride":
                makeTrailOverrideZones = Mathf.Max(0, --makeTrailOverrideZones);
                break;
        }
        UpdateTrailStatus();
    }

    /*
     * Modifiers control
     */
    private void UpdateTrailStatus()
    {
        // The start condition is the exact opposite of the finalize condition, so the trail state
        // always follows the zone counts. Starting a trail also drops a breadcrumb.
        if (myTrail != null)
        {
            if (noTrailZones > 0 && makeTrailOverrideZones <= 0)
            {
                FinalizeTrail();
            }
        }
        else if (noTrailZones <= 0 || makeTrailOverrideZones > 0)
        {
            StartNewTrail();
        }
    }

    private void UpdateAudioGroup()
    {
        // A null or empty group returned here turns off footstep sound on this surface.
        myFootStepAudioGroup = FootStepManager.instance.GetAudioGroupForTerrainTag(terrainTag, myTrailType);
    }

    private void UpdateSpeedModifier()
    {
        if (myTrailType == TrailType.Player)
        {
            if (thePlayerMov != null)
            {
                thePlayerMov.m_TerrainSpeedModifier = FootStepManager.instance.GetPlayerSpeedModifierForTerrainTag(terrainTag);
            }
        }
        else if (myTrailType == TrailType.Rat)
        {
            // Rats get the rat-specific modifier; players are only updated when a movement
            // component is present.
            theAI.m_TerrainSpeedModifier = FootStepManager.instance.GetRatSpeedModifierForTerrainTag(terrainTag);
        }
    }
    /*
     * Scent control.
     */
    public bool orientScentPrint;
    public bool leaveScentTrial;
    public GameObject scentPrintPrefab;
    /// <summary>
    /// Breadcrumbs since the last scent print, reset to 0 each time a print spawns.
    /// </summary>
    public int currentScentPrint;

    public GameObject footstepMarkerPrefab;
    public int currentFootstepMarker;
}
