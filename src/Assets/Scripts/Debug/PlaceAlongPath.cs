using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;


public class PlaceAlongPath : MonoBehaviour
{
    public enum populationType{total, distance};

    public CinemachinePathBase myPath;
    public GameObject prefabToPopulate;
    public List<Transform> populatedTransforms;
    
    private List<Transform> transformsToDelete;
    public Transform parentTransform;
    public populationType populationStyle;
    private const float distanceMin = 0.3f; // Helps prevent things from going off the rails
    [Min(distanceMin)]public float distanceIncrement = 1f;
    [Range(0.1f, 1f)]public float maxPathValue = 1.0f;
    [Min(1)]public int totalValue;
    [Range(0.0f, 0.9f)]public float minPathValue;
    public Vector3 offsetPosition;
    public Vector3 offsetRotation;
    public bool freezePrefabCreation;
    public bool freezeTransformUpdates;
    [ShowOnly]public bool isValid;

    public void OnValidate()
    {
        isValid = true;

        minPathValue = Mathf.Clamp01(Mathf.Min(minPathValue, maxPathValue - 0.01f));
        maxPathValue = Mathf.Clamp01(Mathf.Max(minPathValue + 0.1f, maxPathValue));
        if(myPath != null && myPath.PathLength > distanceMin)
        {
            if(populationStyle == populationType.total)
            {
                
                if(totalValue < 1)
                {
                    totalValue = 1;
                }
                totalValue = Mathf.Min(totalValue, Mathf.FloorToInt(myPath.PathLength / distanceMin) + 1);

                
                distanceIncrement = ((maxPathValue - minPathValue) * myPath.PathLength) / totalValue;
            }
            else if(populationStyle == populationType.distance)
            {
                if(distanceIncrement < distanceMin)
                {
                    distanceIncrement = distanceMin;
                }
                distanceIncrement = Mathf.Min(distanceIncrement, Mathf.Max(distanceMin, (maxPathValue - minPathValue) * myPath.PathLength));

                totalValue = Mathf.FloorToInt(((maxPathValue - minPathValue) * myPath.PathLength) / distanceIncrement);
            }
            else
            {
                Debug.LogWarning("Unaccounted for Population Style", this);
                isValid = false;
            }
            
            if(totalValue < 1 || totalValue > Mathf.FloorToInt(myPath.PathLength / distanceMin) + 1 || distanceIncrement < distanceMin || distanceIncrement > myPath.PathLength)
            {
                isValid = false;
                Debug.LogWarning(string.Format("One of the totals is wrong: Total value: {0}, Max path length: {1}, Distance Increment: {2}, Path Length: {3}", totalValue, Mathf.FloorToInt(myPath.PathLength / distanceMin), distanceIncrement, myPath.PathLength), this);
            }
        }
        else
        {
            isValid = false;
            Debug.LogWarning("No Path", this);
        }

        VerifyTransformList();
        if(isValid)
        {
            AlignList();
        }
    }

    
    public void VerifyTransformList()
    {
        if(populatedTransforms == null)
            populatedTransforms = new List<Transform>();

        if(transformsToDelete == null)
            transformsToDelete = new List<Transform>();

        if(populatedTransforms != null)// Prevent all of the bad things
        {
            if(populatedTransforms.Count > totalValue)// We are over our limit
            {
                if(transformsToDelete != null)
                {
                    while(populatedTransforms.Count > totalValue)
                    {
                        if(populatedTransforms[populatedTransforms.Count - 1] != null)
                        {
                            transformsToDelete.Add(populatedTransforms[populatedTransforms.Count - 1]);
                        }
                        populatedTransforms.RemoveAt(populatedTransforms.Count - 1);
                    }
                }
                else
                {
                    Debug.LogError("Somehow the deletion list is null", this);
                }
                
            }
            if(populatedTransforms.Count > totalValue)
            {
                isValid = false;
                Debug.LogError("Something went wrong while trying to shrink the list" , this);
                
            }
            GameObject tempGameObject = null;

            if(populatedTransforms.Count < totalValue)
            {

                while (populatedTransforms.Count < totalValue)
                {
                    if(freezePrefabCreation || prefabToPopulate == null)
                    {
                        populatedTransforms.Add(null);
                    }
                    else if(prefabToPopulate != null)
                    {
                        NewInstance(out tempGameObject);

                        if(tempGameObject != null)
                        {
                            populatedTransforms.Add(tempGameObject.transform);
                        }
                        tempGameObject = null;
                    }
                    else
                    {
                        isValid = false;
                        Debug.LogError("Something went wrong while trying to instantiate a prefab", this);
                    }
                }
            }
            if(populatedTransforms.Count < totalValue)
            {
                isValid = false;
                Debug.LogError("Something went wrong while trying to grow the list", this);
                
            }

            if(!freezePrefabCreation && prefabToPopulate != null)
            {
                for(int i = 0; i < populatedTransforms.Count; i++)
                {
                    if(populatedTransforms[i] == null)
                    {
                        NewInstance(out tempGameObject);

                        if(tempGameObject != null)
                        {
                            populatedTransforms[i] = tempGameObject.transform;
                        }
                        tempGameObject = null;
                    }
                    
                }
                if(populatedTransforms.Contains(null))
                {
                    isValid = false;
                    Debug.LogWarning("While trying to replace nulls, something went wrong.", this);
                }
            }



            
        }
        else
        {
            Debug.LogWarning("Uable to initialize transform list", this);
            isValid = false;
        }
        

        if(transformsToDelete.Count > 0)
        {
            if(Application.isPlaying)
            {
                StartCoroutine(DelayedDeletion());// In case we are removing transforms in the edit mode, this allows Unity to catch up with itself
            }
            else
            {
#if UNITY_EDITOR
                UnityEditor.EditorApplication.delayCall += DeleteQueuedTransforms;
#endif
            }
        }
    }

    private void DeleteQueuedTransforms()
    {
        for(int i = transformsToDelete.Count - 1; i >= 0; i--)
        {
            if(transformsToDelete[i] != null)
            {
                DestroyImmediate(transformsToDelete[i].gameObject);
            }
            transformsToDelete.RemoveAt(i);
        }
    }
    public void NewInstance(out GameObject holder)
    {
        if(prefabToPopulate != null)
        {
            holder = Instantiate(prefabToPopulate, parentTransform);
        
            if(holder == null)
            {
                Debug.LogError("Something went wrong during prefab instantiation", this);
            }
        }
        else
            holder = null;
    }

    [ContextMenu("Align to Path")]
    public void AlignList()
    {
        if(isValid && !freezeTransformUpdates) // The class is valid and the coder does not want to update the transforms at the moment
        {
            for(int i = 0; i < (populatedTransforms.Count); i++)
            {
                if(populatedTransforms[i] != null)
                {
                    populatedTransforms[i].position = myPath.EvaluatePositionAtUnit(i*distanceIncrement + minPathValue * myPath.PathLength, CinemachinePathBase.PositionUnits.Distance);
                    populatedTransforms[i].rotation = myPath.EvaluateOrientationAtUnit(i*distanceIncrement + minPathValue * myPath.PathLength, CinemachinePathBase.PositionUnits.Distance);
                    populatedTransforms[i].Rotate(offsetRotation, Space.Self);
                    populatedTransforms[i].position += populatedTransforms[i].TransformDirection(offsetPosition);
                }
            }
        }
        

    }



    
    IEnumerator DelayedDeletion()
    {
        yield return new WaitForEndOfFrame();
        for(int i = transformsToDelete.Count - 1; i >= 0; i--)
        {
            if(transformsToDelete[i] != null)
            {
                DestroyImmediate(transformsToDelete[i].gameObject);
            }
            transformsToDelete.RemoveAt(i);
        }
        
    }
}
