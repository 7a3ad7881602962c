using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trigger-based sight. Each object entering a vision collider is raycast-checked at once. One not
/// yet visible waits in a pending list and is rechecked every frame. It leaves the list when it is
/// seen, when its object is destroyed, or when it exits the trigger.
/// </summary>
public class AIVision : MonoBehaviour
{
    //All AIs will now have a VisionCollider
    public bool debug = false;
    public List<Collider> myVisionColliders;
    public Base_Sense_AI myAI;

    //This is the list of AITargets in the vision collider
    List<AITarget> targetsInVision;

    //This is the list of rats in the vision collider
    List<Rat_AI> ratsInVision;

    List<ScentPrint> scentMarkersInVision;
    List<FootstepMarker> footstepMarkersInVision;

    //Differentiate between rat and refugee AIs
    bool isRat = false;
    bool isRefugee = false;

    void OnEnable()
    {
        //Assign whether this is a Rat or Refugee AI
        if (myAI != null)
        {
            // Matching is by exact runtime type, so a subclass not listed here is neither rat nor
            // refugee, and OnTriggerEnter then logs an error for every contact.
            if (myAI.GetType() == typeof(Rat_AI) ||
                myAI.GetType() == typeof(Rat_AI_Act2) ||
                myAI.GetType() == typeof(Rat_Maze_AI) ||
                myAI.GetType() == typeof(Scumsnout_AI_LilygroveTownSquare) ||
                myAI.GetType() == typeof(Scumsnout_AI) ||
                myAI.GetType() == typeof(Rat_Archer_AI))
                isRat = true;
            else if (myAI.GetType() == typeof(Refugee_AI))
                isRefugee = true;
        }
    }

    private void OnDisable()
    {
    }

    void Awake()
    {
        // Lists are built in Awake so they exist before any trigger callback can add to them.
        targetsInVision = new List<AITarget>();

        ratsInVision = new List<Rat_AI>();

        scentMarkersInVision = new List<ScentPrint>();
        footstepMarkersInVision = new List<FootstepMarker>();
    }

    // Start is called before the first frame update
    void Start()
    {
        //Assign whether this is a Rat or Refugee AI
        if (myAI != null)
        {
            if (myAI.GetType() == typeof(Rat_AI) ||
                myAI.GetType() == typeof(Rat_Maze_AI) ||
                myAI.GetType() == typeof(Scumsnout_AI_LilygroveTownSquare) ||
                myAI.GetType() == typeof(Scumsnout_AI) ||
                myAI.GetType() == typeof(Rat_Archer_AI))
                isRat = true;
            else if (myAI.GetType() == typeof(Refugee_AI))
                isRefugee = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (myAI != null)
        {
            //Check Target List for newly visible targets
            for (int i = targetsInVision.Count - 1; i >= 0; i--)
            {
                // Unity's null check is also true for destroyed objects, which are dropped here.
                if (targetsInVision[i] == null)
                {
                    targetsInVision.RemoveAt(i);
                    continue;
                }

                //Raycast Visibility Check
                if (TargetVisible(targetsInVision[i].gameObject))
                {
                    myAI.ReceiveTarget(targetsInVision[i]);
                    // A target is handed over once and then forgotten. It is only reported again
                    // if it exits and re-enters the trigger.
                    targetsInVision.RemoveAt(i);
                }
            }

            //Check Rat List for newly visible rats
            for (int i = ratsInVision.Count - 1; i >= 0; i--)
            {
                if (ratsInVision[i] == null)
                {
                    ratsInVision.RemoveAt(i);
                    continue;
                }

                //Raycast Visibility Check
                if (TargetVisible(ratsInVision[i].gameObject))
                {
                    // Only exact Rat_AI and Refugee_AI receive RatSeen. For other AI types the
                    // entry is still removed once visible.
                    if (myAI.GetType() == typeof(Rat_AI))
                    {
                        ((Rat_AI)myAI).RatSeen(ratsInVision[i]);
                    }
                    else if (myAI.GetType() == typeof(Refugee_AI))
                    {
                        ((Refugee_AI)myAI).RatSeen(ratsInVision[i]);
                    }
                    ratsInVision.RemoveAt(i);
                }
            }

            //Check footstep list for newly visible markers
            for (int i = footstepMarkersInVision.Count - 1; i >= 0; i--)
            {
                //If the marker has been destroyed or de-registered...
                if(footstepMarkersInVision[i]==null)
                {
                    footstepMarkersInVision.RemoveAt(i);
                    continue;
                }

                //Raycast Visibility Check
                if (TargetVisible(footstepMarkersInVision[i].gameObject))
                {
                    if (debug)
                        Debug.Log("Target Now Visible: " + footstepMarkersInVision[i].gameObject.name, footstepMarkersInVision[i].gameObject);

                    // Only an exact Rat_AI receives the marker. Other AIs just drop it once it
                    // becomes visible.
                    if (myAI.GetType() == typeof(Rat_AI))
                    {
                        ((Rat_AI)myAI).RecieveFootstepMarker(footstepMarkersInVision[i]);
                    }
                    footstepMarkersInVision.RemoveAt(i);
                }
            }
        }
    }

    //This check needs to mask when in vision, add to a vision list, and then remove from this list once visible
    void RefugeeVisionStart(Collider other)
    {
        if (myAI != null)
        {
            // This is reached only when isRefugee is set, which requires myAI to be exactly
            // Refugee_AI, so the cast below holds.
            if (other.GetComponent(typeof(Rat_AI)) != null && other.tag == "AI")
            {
                Rat_AI tempRatAIScript = other.GetComponent(typeof(Rat_AI)) as Rat_AI;
                if (tempRatAIScript != null)
                {
                    //Raycast Visibility Check
                    if (TargetVisible(other.gameObject))
                    {
                        ((Refugee_AI)myAI).RatSeen(tempRatAIScript);
                    }
                    //If not visible, add rat object to vision list
                    else
                    {
                        ratsInVision.Add(tempRatAIScript);
                    }
                }
            }
            else if (isValidTarget(other))
            {
                AITarget newTarget = other.GetComponent(typeof(AITarget)) as AITarget;
                if (newTarget != null)
                {

                    // A disabled or irrelevant target is not queued, so it is not reconsidered
                    // until it re-enters the trigger.
                    if (newTarget.enabled &&
                        myAI.myRelevantTargetTypes.Contains(newTarget.myType))
                    {

                        if(debug)
                            Debug.Log("AIVision sees an AITarget " + newTarget.name + " of type '" + newTarget.myType + "'");

                        // Loot stashes are ignored after the relevance check: neither delivered
                        // nor queued.
                        if (newTarget.myType == AITargetManager.AITargetType.LootStash)
                        {
                            return;
                        }

                        //Raycast Visibility Check
                        if (TargetVisible(other.gameObject))
                        {
                            myAI.ReceiveTarget(newTarget);
                        }
                        //If not visible, add target object to vision list
                        else
                        {
                            targetsInVision.Add(newTarget);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rat path. Non-rat scent prints are only stored here; their visibility is tested on demand in
    /// GetNewestScentMarker. Non-rat footprints are delivered at once if visible, otherwise queued.
    /// Markers are handled even when myAI is null.
    /// </summary>
    void RatVisionStart(Collider other)
    {
        //If this new object is a scent marker...
        if (other.tag == "Marker")
        {
            //Who's scent is this?
            if (other.gameObject.layer == LayerMask.NameToLayer("Smellprints"))
            {
                ScentPrint newMarkerScript = other.GetComponent(typeof(ScentPrint)) as ScentPrint;
                if (newMarkerScript != null && scentMarkersInVision != null)
                {
                    //Who is the scent of?
                    if (!newMarkerScript.ratPrint)
                    {
                        // The Contains check keeps one entry per marker when a marker enters more
                        // than one vision collider.
                        if (!scentMarkersInVision.Contains(newMarkerScript))
                        {
                            if (debug)
                                Debug.Log("Adding scent marker to list: " + other.name, other);

                            scentMarkersInVision.Add(newMarkerScript);
                        }
                    }
                }
            }
            //Does this new marker belong to a rat?
            else if (other.gameObject.layer == LayerMask.NameToLayer("Footprints"))
            {
                FootstepMarker newMarkerScript = other.GetComponent(typeof(FootstepMarker)) as FootstepMarker;
                if (newMarkerScript != null && footstepMarkersInVision != null)
                {
                    //Who is the scent of?
                    if (!newMarkerScript.ratMarker)
                    {
                        if (!footstepMarkersInVision.Contains(newMarkerScript))
                        {
                            if (TargetVisible(newMarkerScript.gameObject))
                            {
                                if (myAI != null && myAI.GetType() == typeof(Rat_AI))
                                {
                                    ((Rat_AI)myAI).RecieveFootstepMarker(newMarkerScript);
                                }
                            }
                            else
                                footstepMarkersInVision.Add(newMarkerScript);
                        }
                    }
                }
            }
        }
        else if (myAI != null)
        {
            if (myAI.GetType() == typeof(Rat_AI) && other.tag == "AI")
            {
                Rat_AI tempRatAIScript = other.GetComponent(typeof(Rat_AI)) as Rat_AI;
                if (tempRatAIScript != null)
                {
                    //Raycast Visibility Check
                    if (TargetVisible(other.gameObject))
                    {
                        ((Rat_AI)myAI).RatSeen(tempRatAIScript);
                    }
                    //If not visible, add rat object to vision list
                    else
                    {
                        ratsInVision.Add(tempRatAIScript);
                    }
                }
            }
            else if (isValidTarget(other))
            {
                AITarget newTarget = other.GetComponent(typeof(AITarget)) as AITarget;
                if (newTarget != null)
                {

                    if (newTarget.enabled &&
                        myAI.myRelevantTargetTypes.Contains(newTarget.myType))
                    {

                        if (debug)
                            Debug.Log("AIVision sees an AITarget " + newTarget.name + " of type '" + newTarget.myType + "'");

                        if (newTarget.myType == AITargetManager.AITargetType.LootStash)
                        {
                            return;
                        }

                        //Raycast Visibility Check
                        if (TargetVisible(other.gameObject))
                        {
                            myAI.ReceiveTarget(newTarget);
                        }
                        //If not visible, add target object to vision list
                        else
                        {
                            targetsInVision.Add(newTarget);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An AITarget found in the list is removed first. The rat list is checked only when that did
    /// not apply, and only for an exact Rat_AI.
    /// </summary>
    void RatVisionEnd(Collider other)
    {
        if (other.tag == "Marker")
        {
            //Who's scent is this?
            if (other.gameObject.layer == LayerMask.NameToLayer("Smellprints"))
            {
                ScentPrint newMarkerScript = other.GetComponent(typeof(ScentPrint)) as ScentPrint;
                if (newMarkerScript != null)
                {
                    //Who is the scent of?
                    if (!newMarkerScript.ratPrint && scentMarkersInVision.Contains(newMarkerScript))
                    {
                        scentMarkersInVision.Remove(newMarkerScript);
                    }
                }
            }
            //Is this a footstep marker?
            else if (other.gameObject.layer == LayerMask.NameToLayer("Footprints"))
            {
                FootstepMarker newMarkerScript = other.GetComponent(typeof(FootstepMarker)) as FootstepMarker;
                if (newMarkerScript != null)
                {
                    if (footstepMarkersInVision.Contains(newMarkerScript))
                    {
                        footstepMarkersInVision.Remove(newMarkerScript);
                    }
                }
            }
        }
        else if (isValidTarget(other) || other.tag == "AI")
        {
            if (myAI != null)
            {
                AITarget lostTarget = other.GetComponent(typeof(AITarget)) as AITarget;

                //Is this target still relevant to this AI?
                if (lostTarget != null && targetsInVision.Contains(lostTarget))
                {
                    if (debug)
                        Debug.Log("AIVision no longer sees AITarget " + lostTarget.name + " of type '" + lostTarget.myType + "'");

                    //Remove from list
                    targetsInVision.Remove(lostTarget);
                }

                //Is this rat still relevant to this AI?
                else if (myAI.GetType() == typeof(Rat_AI))
                {
                    Rat_AI lostRat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;
                    if (lostRat != null && ratsInVision.Contains(lostRat))
                    {
                        //Remove from list
                        ratsInVision.Remove(lostRat);
                    }
                }
            }
        }
    }

    void RefugeeVisionEnd(Collider other)
    {
        if (isValidTarget(other) || other.tag == "AI")
        {
            if (myAI != null)
            {
                AITarget lostTarget = other.GetComponent(typeof(AITarget)) as AITarget;

                //Is this target still relevant to this AI?
                if (lostTarget != null && targetsInVision.Contains(lostTarget))
                {
                    if (debug)
                        Debug.Log("AIVision no longer sees AITarget " + lostTarget.name + " of type '" + lostTarget.myType + "'");

                    //Remove from list
                    targetsInVision.Remove(lostTarget);
                }

                //Is this rat still relevant to this AI?
                else if (myAI.GetType() == typeof(Refugee_AI))
                {
                    Rat_AI lostRat = other.GetComponent(typeof(Rat_AI)) as Rat_AI;

                    if (lostRat != null && ratsInVision.Contains(lostRat))
                    {
                        //Remove from list
                        ratsInVision.Remove(lostRat);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only these tags count as targets; any other tag is ignored by the target branches.
    /// </summary>
    bool isValidTarget(Collider other)
    {
        bool valid = false;
        switch (other.tag)
        {
            case "AITarget":
                valid = true;
                break;
            case "Refugee":
                valid = true;
                break;
            case "HideyHole":
                valid = true;
                break;
            case "Interactable":
                valid = true;
                break;
            case "Player":
                valid = true;
                break;

            default:
                valid = false;
                break;
        }

        return valid;
    }

    void OnTriggerEnter(Collider other)
    {
        if (debug)
            Debug.Log("AIVision.OnTriggerEnter("+other.name+")", other);

        //Seperate list between rats and non-rat targets
        if (isRat)
        {
            RatVisionStart(other);
        }
        else if (isRefugee)
        {
            RefugeeVisionStart(other);
        }
        else
        {
            Debug.LogError("AIVISION ERROR: Not a Rat or a Refugee", this.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (debug)
            Debug.Log("AIVision.OnTriggerExit(" + other.name + ")");

        //Seperate list between rats and non-rat targets
        if (isRat)
        {
            RatVisionEnd(other);
        }
        else if (isRefugee)
        {
            RefugeeVisionEnd(other);
        }
    }

    /// <summary>
    /// Casts from myAI.eyes toward the target, or toward its raycastTarget when set. It is visible
    /// only if the first collider hit belongs to exactly that GameObject, so a hit on a child
    /// collider counts as blocked. Requires myAI to be set.
    /// </summary>
    bool TargetVisible(GameObject other)
    {
        RaycastHit hit;
        hit = new RaycastHit();

        AITarget otherTargetScript=other.GetComponent<AITarget>();

        //Default target of the raycast will be the otherGameObject
        GameObject targetRaycastTarget = other;

        //If there is an alternative target script to use...
        if (otherTargetScript != null && otherTargetScript.raycastTarget != null)
        {
            targetRaycastTarget = otherTargetScript.raycastTarget;
        }

        if (debug)
        {
            Debug.Log("Other: " + other.transform.position + " Target: " + targetRaycastTarget.transform.position);
        }

        //Raycast from this AI to the other object
        Ray visionCheck = new Ray(myAI.eyes.position, targetRaycastTarget.transform.position - myAI.eyes.position);

        if (debug)
            Debug.Log("Can I see the target?", this);

        float visionRange;
        LayerMask visionLayerMask = myAI.visibleLayers;

        //If this is a hideable AITarget and hiding...
        if (otherTargetScript != null &&
            otherTargetScript.hideScript != null &&
            otherTargetScript.hideScript.hiding)
        {
            //Check for rays up to this alternative distance
            visionRange = myAI.hiddenVisualRange;

            //Check for these layers ONLY
            //	NOTE: this is hard mask (exclusively draws from hiddenVisibleLayers) not a soft mask (combines visibleLayers and hiddenVisibleLayers).
            visionLayerMask = myAI.hiddenVisibleLayers;
        }
        //Not a hideable target...
        else
        {

            //Check for rays up to the vision range
            visionRange = Vector3.Distance(targetRaycastTarget.transform.position, myAI.transform.position) + 2f;

            //Check for these layers
            visionLayerMask = myAI.visibleLayers;
        }

        //Raycast toward the target within the vision range
        if (Physics.Raycast(visionCheck, out hit, visionRange, visionLayerMask))
        {
            if (debug)
                Debug.Log("I see something.", hit.collider.gameObject);

            //Only react if the target is what has been seen
            if (hit.collider.gameObject == targetRaycastTarget)
            {
                if (debug)
                    Debug.Log("I see the target!", other);

                return true;
            }
            else
            {
                if (debug)
                    Debug.Log("I don't see the target(" + targetRaycastTarget.name + "), I see " + hit.collider.gameObject.name, other);
            }
        }

        return false;
    }

    /// <summary>
    /// Newest means the lowest aliveTime, e.g. markers at 5 and 2 give the 2 one if it is visible
    /// and within maxDistance. Returns null if the list is empty or no marker qualifies.
    /// </summary>
    public ScentPrint GetNewestScentMarker(float maxDistance)
    {
        //Find Newest Marker Visible
        ScentPrint newestMarkerVisible = null;

        //Scan list for newest marker
        foreach (ScentPrint scentMarker in scentMarkersInVision)
        {
            if (scentMarker != null)
            {
                //Is this the newest marker?
                if (newestMarkerVisible == null || newestMarkerVisible.aliveTime > scentMarker.aliveTime)
                {
                    //Is this marker visible (TargetVisible()) and close enough?
                    if (TargetVisible(scentMarker.gameObject))
                    {
                        if (Vector3.Distance(myAI.transform.position, scentMarker.transform.position) <= maxDistance)
                        {
                            newestMarkerVisible = scentMarker;
                        }
                    }
                }
            }
        }

        return newestMarkerVisible;
    }
    

    /// <summary>
    /// Toggles every collider in myVisionColliders; the list must be assigned.
    /// </summary>
    public void SetCollidersActiveStatus(bool newStatus)
    {
        //Set the colliders on all of the attached AI Vision Colliders
        foreach(Collider movementCollider in myVisionColliders)
        {
            movementCollider.enabled = newStatus;
        }
    }
}
