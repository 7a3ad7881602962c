/*
 * Keeps a list of nearby refugees and lets the grouping ability add the nearest one to the
 * player's group, or remove it. The public add and remove methods keep nearbyRefugees free of
 * duplicates and nulls, and they tell the worldspace icon manager about range changes. While
 * grouping control is enabled, each Update recomputes the closest refugee. Only when that refugee
 * changes does it move the focus icon, using either the world-space focus switch or per-refugee
 * leave and enter calls. UseAbility toggles group membership of the closest refugee through the
 * group manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class Group : PlayerAbility {
    /// <summary>
    /// Candidate refugees, each appearing once because the add methods check Contains first. The
    /// list is not created here, so a null list makes add, remove and use do nothing.
    /// </summary>
    public List<Refugee_AI> nearbyRefugees;
    /// <summary>
    /// Result of the latest closest-refugee search. It is compared with prevClosestRefugee, the
    /// value from the frame before, to detect a change of focus.
    /// </summary>
    private Refugee_AI closestRefugee;
    private Refugee_AI prevClosestRefugee;

    protected override void Update() {
        if (Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping))
        {
            // The current pick is cleared before searching, so an empty list leaves it null and
            // the previous refugee loses its focus icon.
            prevClosestRefugee = closestRefugee;
            closestRefugee = null;
            if (nearbyRefugees.Count > 0)
            {
                GetClosestRefugee();
            }
            // Icons are only touched on a change. For example, refugee A being closest two frames
            // running triggers nothing, while A then B triggers one switch from A to B.
            if (prevClosestRefugee != closestRefugee && Singleton<WorldspaceIconManager>.instance_Initialised)
            {
                if (Singleton<WorldspaceIconManager>.instance.useWorldSpaceGroupIcons)
                {
                    Singleton<WorldspaceIconManager>.instance.SwitchFocusedGroupMember(closestRefugee, prevClosestRefugee);
                }
                else
                {
                    // Without world-space group icons, focus is shown per refugee: the old one
                    // leaves range and the new one enters, and either side is skipped when null.
                    if (prevClosestRefugee != null)
                    {
                        Singleton<WorldspaceIconManager>.instance.LeaveGroupRange(prevClosestRefugee);
                    }
                    if (closestRefugee != null)
                    {
                        Singleton<WorldspaceIconManager>.instance.EnterGroupRange(closestRefugee);
                    }
                }
            }

            // The base ability update runs only while grouping control is enabled.
            base.Update();
        }
    }

    protected override void UseAbility() {
        if (nearbyRefugees != null && nearbyRefugees.Count > 0 && Singleton<ControlManager>.instance.IsPlayerControlEnabled(ControlManager.ControlType.Grouping) && Singleton<PlayerAIGroupManager>.instance_Initialised) {
            // Rescans the list so the toggle acts on the refugee nearest at the moment of use.
            Refugee_AI targetRefugee = GetClosestRefugee();
            // Membership toggles: a refugee already in the group is removed, and any other is
            // added.
            if (Singleton<PlayerAIGroupManager>.instance.InGroup(targetRefugee))
            {
                Singleton<PlayerAIGroupManager>.instance.RemoveFromGroup(targetRefugee);
            }
            else
            {
                Singleton<PlayerAIGroupManager>.instance.AddToGroup(targetRefugee);
            }
        }
    }

    /// <summary>
    /// Compares squared distances, which rank the same as real distances without a square root. The
    /// winner is stored in closestRefugee as well as returned.
    /// </summary>
    Refugee_AI GetClosestRefugee() {
        float closestDistance = float.PositiveInfinity;
        float tempDistance = 0f;
        foreach (Refugee_AI r in nearbyRefugees) {
            tempDistance = Vector3.SqrMagnitude(r.transform.position - transform.position);
            if (tempDistance < closestDistance) {
                closestDistance = tempDistance;
                closestRefugee = r;
            }
        }
        return closestRefugee;
    }

    public void AddRefugee(Refugee_AI refugee) {
        if(debug) Debug.Log("Group.AddRefugee(" + refugee.name + ")", this);
        if (nearbyRefugees != null && refugee != null && !nearbyRefugees.Contains(refugee)) {
            nearbyRefugees.Add(refugee);
            // Per-refugee range icons apply only without world-space group icons; with them, the
            // focus switch in Update handles the display.
            if(Singleton<WorldspaceIconManager>.instance != null && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceGroupIcons) {
                Singleton<WorldspaceIconManager>.instance.EnterGroupRange(refugee);
            }
        }
    }

    public void RemoveRefugee(Refugee_AI refugee) {
        if(debug) Debug.Log("Group.RemoveRefugee(" + refugee.name + ")", this);
        if (nearbyRefugees != null && refugee != null && nearbyRefugees.Contains(refugee)) {
            nearbyRefugees.Remove(refugee);
            if(Singleton<WorldspaceIconManager>.instance_Initialised && !Singleton<WorldspaceIconManager>.instance.useWorldSpaceGroupIcons) {
                Singleton<WorldspaceIconManager>.instance.LeaveGroupRange(refugee);
            }
        }
    }

    /// <summary>
    /// The wayglass variants use the same list but notify the icon manager whatever the world-space
    /// icon setting, passing false as the extra argument.
    /// </summary>
    public void AddWayglassRefugee(Refugee_AI refugee) {
        if (debug) Debug.Log("Group.AddWayglassRefugee(" + refugee.name + ")", this);
        if (nearbyRefugees != null && refugee != null && !nearbyRefugees.Contains(refugee)) {
            nearbyRefugees.Add(refugee);
            if (Singleton<WorldspaceIconManager>.instance != null) {
                Singleton<WorldspaceIconManager>.instance.EnterGroupRange(refugee,false);
            }
        }
    }

    public void RemoveWayglassRefugee(Refugee_AI refugee) {
        if (debug) Debug.Log("Group.RemoveWayglassRefugee(" + refugee.name + ")", this);
        if (nearbyRefugees != null && refugee != null && nearbyRefugees.Contains(refugee)) {
            nearbyRefugees.Remove(refugee);
            if (Singleton<WorldspaceIconManager>.instance_Initialised) {
                Singleton<WorldspaceIconManager>.instance.LeaveGroupRange(refugee, false);
            }
        }
    }
}
