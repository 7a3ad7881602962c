/*
 * When activated, spawns `spawnNumber` rats drawn at random without replacement from an available
 * list. Each rat is warped to its spawn point and given its first target. Start builds that list
 * from `ratPool`, adding `conditionalRatPool` unless the named persistent flag reads 1.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActivateRatsFromLocalPool : Activatable
{
    public GameObject[] spawnLocation;
    public AITarget[] firstTarget;
    public int spawnNumber;
    public List<GameObject> ratPool;

    private List<GameObject> availableRats;

    [Tooltip("String for permanent flag.")]
    public string ignoreFlag = "";

    [Tooltip("If permanent flag is true, these will be ignored.")]
    public List<GameObject> conditionalRatPool;

    protected override void VirtualActivate()
    {
        // The size check uses `ratPool`, not the available list, so rats may run out mid-loop;
        // those spawns are then skipped.
        if (spawnLocation.Length >= spawnNumber && firstTarget.Length >= spawnNumber && ratPool.Count >= spawnNumber)
        {
            for (int i = 0; i < spawnNumber; i++)
            {
                // A null rat means the available list is empty.
                var rat = GetARat();
                if(rat != null)
                {
                    rat.SetActive(true);
                    Rat_AI ratAI = rat.GetComponent<Rat_AI>();
                    ratAI.myNavMeshAgent.Warp(spawnLocation[i].transform.position);
                    ratAI.ReplaceTargetsWith(firstTarget[i]);
                }

            }
        }
        else
        {
            Debug.LogError("Invalid Activate Rats From Local Pool: ", gameObject);
        }
    }
    public GameObject GetARat()
    {
        if (availableRats != null && availableRats.Count > 0)
        {
            int ratIndex = Random.Range(0, availableRats.Count);
            GameObject rat = availableRats[ratIndex];
            availableRats.RemoveAt(ratIndex);
            return rat;
        }
        else
        {
            return null;
        }
    }

    private void Start()
    {
        // With no flag name the value stays 0, so the conditional pool is included.
        int ignoreFlagValue = 0;
        if (ignoreFlag != "")
        {
            ignoreFlagValue = LevelManager.instance.GetPersistentFlag(ignoreFlag);
        }
        if (ignoreFlagValue == 1)
        {
            // Uses the same list object as `ratPool`, so drawn rats are also removed from
            // `ratPool` and later size checks see the smaller count.
            availableRats = ratPool;
            Debug.Log(ignoreFlag + " was true, ignoring conditional rat pool.");
            for (int i = 0; i < availableRats.Count; i++)
            {
                Debug.Log(availableRats[i]);
            }
        }
        else
        {
            // Concat builds a new list, so drawing from it leaves both public pools unchanged.
            availableRats = ratPool.Concat(conditionalRatPool).ToList();
            Debug.Log(ignoreFlag + " was false, using conditional rat pool.");
            for (int i = 0; i < availableRats.Count; i++)
            {
                Debug.Log(availableRats[i]);
            }
        }
    }

    [ContextMenu("Set ignore flag to true")]
    private void SetFlagTrue()
    {
        LevelManager.instance.SetPersistentFlag(ignoreFlag, true);
        Debug.Log(ignoreFlag + " has been set to true");
    }
    [ContextMenu("Set ignore flag to false")]
    private void SetFlagFalse()
    {
        LevelManager.instance.SetPersistentFlag(ignoreFlag, false);
        Debug.Log(ignoreFlag + " has been set to false");
    }
}
