/*
 * Learns every value of the scent type enum through the scent manager, one per frame, logging each
 * scent and the final count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LearnAllScents : Activatable
{
    protected override void VirtualActivate()
    {
        StartCoroutine(LearnScents());
    }

    IEnumerator LearnScents()
    {
        int num = 0;
        // Enum.GetValues includes every declared member, including any placeholder values the enum
        // has.
        foreach (ScentManager.ScentObjectType scent in (ScentManager.ScentObjectType[])System.Enum.GetValues(typeof(ScentManager.ScentObjectType)))
        {
            num++;
            Debug.LogError("Learn Scnet: " + scent.ToString());
            ScentManager.instance.LearnScent(scent);
            // Yielding null spreads the learning calls over frames, one scent per frame.
            yield return null;
        }

        Debug.LogError(string.Format("Scents Learned: {0}", num));
    }
}
