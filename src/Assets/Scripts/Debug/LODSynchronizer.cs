/*
 * Makes several LODGroups switch levels at the same camera distances as an example group.
 * OnValidate copies the example's LOD levels. For each level, it converts the level's world height
 * and screen-relative transition height into a distance, using the main camera's field of view.
 * When convertTargetLODs is ticked, each target group's transition heights are recomputed so that
 * its own renderers cross the thresholds at those distances. Camera.main must exist whenever
 * distances or heights are computed.
 */
using UnityEngine;

public class LODSynchronizer : MonoBehaviour
{
   public LODGroup exampleLODGroup;
   public LODGroup[] targetLODGroups;
   public LOD[] targetLOD;
   public float[] desiredDistances;

   public bool convertTargetLODs;

    public void OnValidate()
    {
        if (exampleLODGroup != null)
        {
            targetLOD = exampleLODGroup.GetLODs();
        }
        if (targetLOD == null)
        {
            targetLOD = new LOD[0];
        }

        GetDesiredDistances();

        Debug.Log(string.Format(" number of different lod's to set: {0}", targetLOD.Length), this);

        if (desiredDistances != null && desiredDistances.Length > 0)
            Debug.Log("Desired Distances: " + desiredDistances, this);

        if (convertTargetLODs)
        {
            // Cleared before converting so the checkbox acts as a one-shot button.
            convertTargetLODs = false;
            ConvertAllTargetLODs();
        }
    }

    public void GetDesiredDistances()
    {
        if (targetLOD != null)
        {
            desiredDistances = new float[targetLOD.Length];
            for (int i = 0; i < desiredDistances.Length; i++)
            {
                desiredDistances[i] = DesiredDistance(targetLOD[i]);
            }
        }
    }

    /// <summary>
    /// Returns the vertical span from the lowest bounds.min.y to the highest bounds.max.y over all
    /// non-null renderers. If every entry is null, the span is negative, and both callers then fall
    /// back to 0 through their maxHeight &gt; 0 check.
    /// </summary>
    public float MaxWorldHeight(Renderer[] inputList)
    {
        float returnFloat = 0;

        if (inputList != null && inputList.Length > 0)
        {
            Vector2 tempBounds = new Vector2(float.MaxValue, float.MinValue);
            for (int i = 0; i < inputList.Length; i++)
            {
                if (inputList[i] != null) // Prevents referencing a renderer that may or may not have been destroyed
                {
                    tempBounds.x = Mathf.Min(tempBounds.x, inputList[i].bounds.min.y);
                    tempBounds.y = Mathf.Max(tempBounds.y, inputList[i].bounds.max.y);
                }
                returnFloat = tempBounds.y - tempBounds.x;
            }
        }


        return returnFloat;
    }

    public float DesiredDistance(LOD inputLOD)
    {
        float returnFloat = 0;
        if (inputLOD.renderers != null && inputLOD.renderers.Length > 0)
        {
            float maxHeight = MaxWorldHeight(inputLOD.renderers);
            if (maxHeight > 0)
            {
                // distance = (height / 2 / transition height) / tan(fov / 2). For example, height
                // 2, transition 0.5 and fov 60° give (1 / 0.5) / 0.577 ≈ 3.46.
                returnFloat = (maxHeight * 0.5f / inputLOD.screenRelativeTransitionHeight) / Mathf.Tan(Mathf.PI * Camera.main.fieldOfView / 360.0f);

            }
        }
        return returnFloat;
    }

    public float DesiredScreenHeight(LOD inputLOD, float distance)
    {
        float returnFloat = 0;

        if (inputLOD.renderers != null && inputLOD.renderers.Length > 0)
        {
            float maxHeight = MaxWorldHeight(inputLOD.renderers);
            if (maxHeight > 0)
            {
                // This is the inverse of DesiredDistance: a 4-unit-tall target at 3.46 with fov
                // 60° gets 4 / (2 × 3.46 × 0.577) ≈ 1.0.
                returnFloat = maxHeight / (2 * distance * Mathf.Tan(Mathf.PI * Camera.main.fieldOfView / 360.0f));
            }
            Debug.Log(string.Format("Subject: {0} Distance: {1}, World Height: {2}, New Screen Height: {3}", inputLOD.renderers[0].gameObject.name, distance, maxHeight, returnFloat));

        }
        return returnFloat;
    }

    public void ConvertAllTargetLODs()
    {
        if (desiredDistances != null && desiredDistances.Length > 0 && targetLODGroups != null && targetLODGroups.Length > 0)
        {
            for (int i = 0; i < targetLODGroups.Length; i++)
            {
                if (targetLODGroups[i] != null && targetLODGroups[i].lodCount > 0)
                {
                    LOD[] previousLODs = targetLODGroups[i].GetLODs();
                    // Only the first min(distances, levels) levels change; any extra levels keep
                    // their old heights.
                    for (int lodIndex = 0; lodIndex < Mathf.Min(desiredDistances.Length, previousLODs.Length); lodIndex++)
                    {
                        previousLODs[lodIndex].screenRelativeTransitionHeight = DesiredScreenHeight(previousLODs[lodIndex], desiredDistances[lodIndex]);
                    }   
                    // The edited array only takes effect once it is written back with SetLODs.
                    targetLODGroups[i].SetLODs(previousLODs);
                }
            }
        }
    }
}
