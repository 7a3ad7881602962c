/*
 * Takes a rat from the rat manager's pool, enables it, warps it to the spawn point and gives it
 * its targets and loot stash.
 */
using System.Collections.Generic;
using UnityEngine;

public class GenerateRandomRatFromPool : Activatable
{
    public GameObject spawnLocation;
    public AITarget firstTarget;
    public List<AITarget> extraTargets;
    public AITarget lootStash;
    
    protected override void VirtualActivate()
    {
        GameObject myRat = RatManager.instance.GetARat();

        // When the pool returns null, activation does nothing.
        if (myRat != null)
        {
            myRat.SetActive(true);
            Rat_AI ratAI = myRat.GetComponent<Rat_AI>();
            // Warp places the NavMeshAgent directly at the spawn point instead of pathing there.
            ratAI.myNavMeshAgent.Warp(spawnLocation.transform.position);
            // firstTarget replaces the rat's existing targets; extra targets are then appended in
            // list order.
            if(firstTarget != null) { ratAI.ReplaceTargetsWith(firstTarget); }
            if (extraTargets != null && extraTargets.Count > 0)
            {
                for (int i = 0; i < extraTargets.Count; i++)
                {
                    ratAI.ReceiveTarget(extraTargets[i]);
                }
            }
            // Assigned even when lootStash is null, which clears any earlier stash.
            ratAI.lootStash = lootStash;
        }
    }
}
