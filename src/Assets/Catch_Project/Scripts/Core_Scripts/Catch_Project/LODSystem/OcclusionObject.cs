/*
 * Shows one level-of-detail object from a list and hides all the others, so only one entry is
 * active at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class OcclusionObject : MonoBehaviour
{
    public List<GameObject> lods;
    public void SetLOD(int level)
    {
        if (lods != null && lods.Count > 0)
        {
            // Starts from the last entry, so a level past the end clamps to it: with three
            // entries, SetLOD(7) shows entry 2. A negative level matches no index and hides every
            // entry.
            int levelToSet = lods.Count - 1;
            if (level < lods.Count)
            {
                levelToSet = level;
            }
            for (int i = 0; i < lods.Count; i++)
            {
                if (i == levelToSet)
                {
                    lods[i].SetActive(true);
                }
                else
                {
                    lods[i].SetActive(false);
                }
            }
        }
    }
}
