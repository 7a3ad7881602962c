using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// When activated, spawns `setNumber` pairs of rats, one rat from pool A and one from pool B for
/// each pair. Each pair is drawn at random without replacement, warped onto the matching spawn
/// points and given the matching first targets.
/// </summary>
public class ActivateRatSetsFromLocalPool : Activatable
{
    public GameObject[] spawnALocation;
    public GameObject[] spawnBLocation;
    public AITarget[] firstATarget;
    public AITarget[] firstBTarget;
    public int setNumber;
    public List<GameObject> ratAPool;
    public List<GameObject> ratBPool;

    private List<GameObject> availableRatsA;
    private List<GameObject> availableRatsB;
    protected override void VirtualActivate()
    {
        // Every spawn array, target array and pool must hold at least `setNumber` entries, or
        // nothing spawns and an error is logged.
        if (spawnALocation.Length >= setNumber && 
            spawnBLocation.Length >= setNumber && 
            firstATarget.Length >= setNumber && 
            firstBTarget.Length >= setNumber && 
            ratAPool.Count >= setNumber && 
            ratBPool.Count >= setNumber)
        {
            for (int i = 0; i < setNumber; i++)
            {
                GameObject[] ratSet = GetRatSet(availableRatsA, availableRatsB);
                if (ratSet != null)
                {
                    ratSet[0].SetActive(true);
                    Rat_AI ratAAI = ratSet[0].GetComponent<Rat_AI>();
                    // Warp moves the NavMeshAgent directly, so the agent isn't walked to the spawn
                    // point.
                    ratAAI.myNavMeshAgent.Warp(spawnALocation[i].transform.position);
                    ratAAI.ReplaceTargetsWith(firstATarget[i]);

                    ratSet[1].SetActive(true);
                    Rat_AI ratBAI = ratSet[1].GetComponent<Rat_AI>();
                    ratBAI.myNavMeshAgent.Warp(spawnBLocation[i].transform.position);
                    ratBAI.ReplaceTargetsWith(firstBTarget[i]);
                }
            }
        }
        else
        {
            Debug.LogError("Invalid Activate Rats From Local Pool: ", gameObject);
        }
    }
    /// <summary>
    /// Uses one index for both lists, so rats at the same position always come out together; the
    /// range is limited by the shorter list.
    /// </summary>
    public GameObject[] GetRatSet(List<GameObject> availableRatsA, List<GameObject> availableRatsB)
    {
        GameObject[] ratSet = new GameObject[2];
        if (availableRatsA != null && availableRatsA.Count > 0 && availableRatsB != null && availableRatsB.Count > 0)
        {
            int ratIndex = Random.Range(0, Mathf.Min(availableRatsA.Count, availableRatsB.Count));
            ratSet[0] = availableRatsA[ratIndex];
            ratSet[1] = availableRatsB[ratIndex];
            // Removing at the same index from both lists keeps the remaining pairs aligned.
            availableRatsA.RemoveAt(ratIndex);
            availableRatsB.RemoveAt(ratIndex);
            return ratSet;
        }
        else
        {
            return null;
        }
    }

    protected override void OnEnable()
    {
        // Assigns the pool lists themselves, so drawing rats shrinks `ratAPool` and `ratBPool`;
        // with pools of 3 and `setNumber` 2, a second activation fails the size check.
        availableRatsA = ratAPool;
        availableRatsB = ratBPool;
    }
}
