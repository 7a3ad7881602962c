/*
 * Keeps an inspector-set list of Cinemachine paths for a level and converts between a path and its
 * position in that list, so a path can be referred to by an integer index.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class PlayerMovementControlPathManager : Singleton<PlayerMovementControlPathManager>
{
    [SerializeField] protected List<CinemachinePath> controlPathsInLevel;

    protected PlayerMovementControlPathManager() { }

    protected override void Awake()
	{
        PerformCommonAwakeFunctions();
    }

    /// <summary>
    /// Does a linear search and returns the first matching index. It returns -1 for a null path, an
    /// empty list or a path not in the list. A null list is first replaced with an empty one, so
    /// lookups never hit a null list.
    /// </summary>
    public int GetIndexOfControlPath(CinemachinePath controlPath)
	{
        if (controlPathsInLevel == null)
            controlPathsInLevel = new List<CinemachinePath>(0);

        if (controlPath != null)
		{
            for (int i = 0; i < controlPathsInLevel.Count; i++)
			{
                if (controlPathsInLevel[i] == controlPath)
                {
                    return i;
                }
            }
		}

        return -1;
	}

    /// <summary>
    /// Any index outside 0..Count-1 gives null, so the -1 from GetIndexOfControlPath maps back to
    /// null.
    /// </summary>
    public CinemachinePath GetControlPathWithIndex(int idx)
	{
        if (controlPathsInLevel == null)
            controlPathsInLevel = new List<CinemachinePath>(0);

        if (0 <= idx && idx < controlPathsInLevel.Count)
		{
            return controlPathsInLevel[idx];
		}

        return null;
	}
}
