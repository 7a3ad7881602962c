/*
 * Keeps the player's party of AI characters and routes targets, warmth and sneaking through it.
 * Members are either permanent, which raise the added and removed events and are saved, or
 * temporary, which sit in both playerGroup and temporaryMembers and skip events, sneaking changes
 * and saving. CreateAiTargetsForGroup snaps one point to the navmesh, withdraws the previous
 * group-ability targets, then gives each member its own target there and records it for later
 * recall. SaveMe writes the permanent members' ids, and LoadMe rebuilds playerGroup by matching
 * those ids against saveable components in the scene, without raising events.
 */
using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

// The player's party of AIs: membership, targets handed to the whole group, shared warmth and sneaking, saved with the checkpoint.
public class PlayerAIGroupManager : Singleton<PlayerAIGroupManager>
{
    /// <summary>
    /// Raised only when a permanent membership changes; temporary adds and removes stay silent.
    /// </summary>
    public delegate void GroupChanged(Base_Sense_AI theAI);
    public static event GroupChanged characterAddedToGroup;
    public static event GroupChanged characterRemovedFromGroup;

    public bool debug;
    /// <summary>
    /// Holds temporary and permanent members alike; AddToGroup and LoadMe skip AIs already present,
    /// so through them each AI appears once.
    /// </summary>
    public List<Base_Sense_AI> playerGroup = new List<Base_Sense_AI>();

    // Members added only for a moment (to hand them targets): no events, not saved
    private List<Base_Sense_AI> temporaryMembers = new List<Base_Sense_AI>();
    // Targets placed by the player's group ability
    private List<AITarget> groupAbilityTargets = new List<AITarget>();
    /// <summary>
    /// Remembers the last SneakEvent value so refugees joining or leaving a permanent membership
    /// can be switched to match.
    /// </summary>
    private bool groupSneaking;

    private void OnEnable()
    {
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
    }

    private void SceneManager_sceneUnloaded(Scene arg0)
    {
        // Destroyed Unity objects compare equal to null, so this drops entries whose objects went
        // away with the unloaded scene.
        playerGroup.RemoveAll(item => item == null);
        temporaryMembers.RemoveAll(item => item == null);
        groupAbilityTargets.RemoveAll(item => item == null);
    }

    #region Membership
    public bool InGroup(Base_Sense_AI theAI)
    {
        return InGroup(theAI, true);
    }

    /// <summary>
    /// With includeTemporary false, a temporarily added AI counts as outside the group, while a
    /// permanent one still counts.
    /// </summary>
    public bool InGroup(Base_Sense_AI theAI, bool includeTemporary)
    {
        return playerGroup.Contains(theAI) && (includeTemporary || !temporaryMembers.Contains(theAI));
    }

    public bool amInGroup(Base_Sense_AI theAI)
    {
        return InGroup(theAI, true);
    }

    public void AddToGroup(Base_Sense_AI theAI)
    {
        AddToGroup(theAI, false);
    }

    public void AddToGroup(Base_Sense_AI theAI, bool temporary)
    {
        // A duplicate add is ignored, so a temporary member cannot become permanent without being
        // removed first.
        if (theAI == null || playerGroup.Contains(theAI))
        {
            return;
        }
        if (debug)
        {
            Debug.Log("PlayerAIGroupManager.AddToGroup(" + theAI.name + ", " + temporary + ")", theAI);
        }

        playerGroup.Add(theAI);
        if (temporary)
        {
            temporaryMembers.Add(theAI);
            return;
        }

        // A refugee joining while the group sneaks starts sneaking at once.
        Refugee_AI refugee = theAI as Refugee_AI;
        if (refugee != null && groupSneaking)
        {
            refugee.sneaking = true;
        }
        if (characterAddedToGroup != null)
        {
            characterAddedToGroup(theAI);
        }
    }

    public void RemoveFromGroup(Base_Sense_AI theAI)
    {
        RemoveFromGroup(theAI, false);
    }

    public void RemoveFromGroup(Base_Sense_AI theAI, bool temporary)
    {
        // Remove returns false for an AI that was not a member, which ends the call before any
        // logging or events.
        if (theAI == null || !playerGroup.Remove(theAI))
        {
            return;
        }
        if (debug)
        {
            Debug.Log("PlayerAIGroupManager.RemoveFromGroup(" + theAI.name + ", " + temporary + ")", theAI);
        }

        // The temporary entry is removed first and always cleared; passing temporary true for a
        // permanent member removes it silently, leaving its targets, sneaking flag and listeners
        // untouched.
        if (temporaryMembers.Remove(theAI) || temporary)
        {
            return;
        }

        // The player's group waypoints no longer concern it
        foreach (AITarget target in groupAbilityTargets)
        {
            // Only targets placed by the group ability are taken away; targets the AI got
            // elsewhere stay.
            if (target != null && (theAI.currentTarget == target || theAI.targets.Contains(target)))
            {
                theAI.RemoveTarget(target);
            }
        }

        Refugee_AI refugee = theAI as Refugee_AI;
        if (refugee != null && groupSneaking)
        {
            refugee.sneaking = false;
        }
        if (characterRemovedFromGroup != null)
        {
            characterRemovedFromGroup(theAI);
        }
    }
    #endregion

    #region AI Targets
    // Places a target for each member at the navmesh point nearest the position
    public void CreateAiTargetsForGroup(Vector3 position, float maxSnapDistance, AITargetManager.AITargetType type)
    {
        CreateAiTargetsForGroup(position, maxSnapDistance, type, false);
    }

    public void CreateAiTargetsForGroup(Vector3 position, float maxSnapDistance, AITargetManager.AITargetType type, bool scurry)
    {
        if (debug)
        {
            Debug.Log("PlayerAIGroupManager.CreateAiTargetsForGroup(" + position + ", " + maxSnapDistance + ", " + type + ", " + scurry + ")", this);
        }

        // With an empty group or no navmesh point within maxSnapDistance nothing changes, and the
        // earlier group-ability targets stay in place.
        if (playerGroup.Count == 0 || !NavMesh.SamplePosition(position, out NavMeshHit hit, maxSnapDistance, 1))
        {
            return;
        }

        // Clearing first keeps at most one set of group-ability targets live at a time.
        RemoveCurrentGroupAbilityAITargets();

        AITargetManager targetManager = Singleton<AITargetManager>.instance;
        foreach (Base_Sense_AI member in playerGroup)
        {
            // Handed to the member alone: no notice, so AIs outside the group don't answer the player's waypoint
            AITarget target = targetManager.CreateTarget(hit.position, targetManager.ImportanceValueForType(type), type, false, true);
            // If the manager returns no target, that member simply gets none.
            if (target != null)
            {
                target.groupMade = true;
                target.scurryTarget = scurry;
                groupAbilityTargets.Add(target);
                member.ReceiveTarget(target);
            }
        }
    }

    // Recall: the group forgets the targets placed by the player's group ability
    public void RemoveCurrentGroupAbilityAITargets()
    {
        // Members drop the target before the manager removes it, so no member keeps pointing at a
        // removed target.
        foreach (AITarget target in groupAbilityTargets)
        {
            if (target != null)
            {
                RemoveAITargetsForGroup(target);
                Singleton<AITargetManager>.instance.RemoveTarget(target);
            }
        }
        groupAbilityTargets.Clear();
    }

    /// <summary>
    /// Targets given here are not recorded in groupAbilityTargets, so recall does not remove them;
    /// temporary members receive them too.
    /// </summary>
    public void GiveAITargetsForGroup(AITarget target)
    {
        foreach (Base_Sense_AI member in playerGroup)
        {
            member.ReceiveTarget(target);
        }
    }

    public void RemoveAITargetsForGroup(AITarget target)
    {
        foreach (Base_Sense_AI member in playerGroup)
        {
            if (member.currentTarget == target || member.targets.Contains(target))
            {
                member.RemoveTarget(target);
            }
        }
    }
    #endregion

    #region Warmth and Sneaking
    public int GetPartyWarmth()
    {
        // Summed as floats and floored once at the end: warmth 1.6 and 2.7 gives 4.3, returned as
        // 4.
        float warmth = 0f;
        foreach (Base_Sense_AI member in playerGroup)
        {
            Refugee_AI refugee = member as Refugee_AI;
            if (refugee != null)
            {
                warmth += refugee.warmth;
            }
        }
        return Mathf.FloorToInt(warmth);
    }

    // Shares the down the player gathered evenly among the refugees of the group
    public void DistributePartyWarmth(int amount)
    {
        List<Refugee_AI> refugees = new List<Refugee_AI>();
        foreach (Base_Sense_AI member in playerGroup)
        {
            Refugee_AI refugee = member as Refugee_AI;
            if (refugee != null)
            {
                refugees.Add(refugee);
            }
        }
        foreach (Refugee_AI refugee in refugees)
        {
            // Each refugee, temporary ones included, gets an equal fractional share: 5 over two
            // refugees gives 2.5 each. With no refugees this loop never runs, so there is no
            // division by zero.
            refugee.warmth += (float)amount / refugees.Count;
        }
    }

    // The group sneaks while the player sneaks
    public void SneakEvent(bool sneaking)
    {
        // Only a change of state is pushed to the members.
        if (sneaking == groupSneaking)
        {
            return;
        }
        groupSneaking = sneaking;
        foreach (Base_Sense_AI member in playerGroup)
        {
            Refugee_AI refugee = member as Refugee_AI;
            // Temporary refugees keep their own sneaking setting.
            if (refugee != null && !temporaryMembers.Contains(member))
            {
                refugee.sneaking = sneaking;
            }
        }
    }
    #endregion

    #region Saving
    public JSONClass SaveMe()
    {
        JSONClass myData = new JSONClass();
        // Counting only saved members keeps the keys contiguous as Member_0 to Member_(count-1),
        // which is what LoadMe's loop reads.
        int count = 0;
        foreach (Base_Sense_AI member in playerGroup)
        {
            AISenseSaveable saveable = member.GetComponent<AISenseSaveable>();
            if (saveable != null && !temporaryMembers.Contains(member))
            {
                myData["Member_" + count] = saveable.uniqueId;
                count++;
            }
        }
        myData["MemberCount"] = count.ToString();
        return myData;
    }

    public void LoadMe(JSONNode loadedData)
    {
        // Temporary members and group-ability targets are not saved, so after loading they start
        // empty.
        playerGroup.Clear();
        temporaryMembers.Clear();
        groupAbilityTargets.Clear();

        List<string> memberIds = new List<string>();
        int count = loadedData["MemberCount"].AsInt;
        for (int i = 0; i < count; i++)
        {
            memberIds.Add(loadedData["Member_" + i]);
        }

        foreach (AISenseSaveable saveable in FindObjectsOfType<AISenseSaveable>())
        {
            // Prefers the saveable's own AI reference and falls back to a Base_Sense_AI on the
            // same object.
            Base_Sense_AI theAI = saveable.theAI != null ? saveable.theAI : saveable.GetComponent<Base_Sense_AI>();
            if (theAI != null && memberIds.Contains(saveable.uniqueId) && !playerGroup.Contains(theAI))
            {
                playerGroup.Add(theAI);
            }
        }
    }
    #endregion
}
