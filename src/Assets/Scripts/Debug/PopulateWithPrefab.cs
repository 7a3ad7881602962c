/*
 * Edit-mode grid spawner. Ticking generate makes Update destroy any earlier instances and fill
 * width × length cells with random picks from prefabList, each offset from this object by spacing
 * along world X and Z. It then clears the flag. Each spawn is recorded with its grid cell so
 * OnValidate can move existing instances when spacing changes, without respawning.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class PopulateWithPrefab : MonoBehaviour
{
    public bool generate;
    public List<GameObject> prefabList;
    [Min(1)]public int width = 1;
    [Min(1)]public int length = 1;
    public float spacing = 1f;
    [SerializeField]private int totalCount;
    private int index;

    private Vector3 position;



    /// <summary>
    /// Pairs a spawned object with its integer grid cell, x along X and y along Z.
    /// </summary>
    [System.Serializable]
    public class PrefabInstance
    {
        public GameObject prefab;
        public Vector2Int position;    
    }


    private PrefabInstance prefabInstance;
    [HideInInspector] public List<PrefabInstance> prefabInstances;
    
    private void OnEnable()
    {
        if(prefabInstances == null)
            prefabInstances = new List<PrefabInstance>();
    }

    private void OnValidate()
    {
        if(width < 1)
            width = 1;
        if(length < 1)
            length = 1;
        totalCount = width * length;
        // Only repositions existing instances; new width or length values take effect on the next
        // generate.
        if(prefabInstances != null && prefabInstances.Count > 0)
            UpdateInstances();
    }

    private void Update() {
        if(generate)
        {
            if(prefabInstances != null &&prefabInstances.Count > 0)
            {
                ClearInstances();
            }
            RegenerateInstances();
            generate = false;
        }
    }



    private void UpdateInstances()
    {
        for(int i = 0; i < prefabInstances.Count; i++)
        {
            // Offsets use world axes and ignore this object's rotation.
            prefabInstances[i].prefab.transform.position = transform.position + new Vector3(prefabInstances[i].position.x * spacing, 0f, prefabInstances[i].position.y * spacing);
            
        }
    }

    private void RegenerateInstances()
    {
        if(prefabList == null || prefabList.Count == 0)
            return;
        for(int i = 0; i < width; i++)
        {
            for(int j = 0; j < length; j++)
            {
                // Random.value can return 1, so the index is clamped: with 3 prefabs, 1.0 gives
                // floor 3, which becomes 2.
                index = Mathf.Min(Mathf.FloorToInt(Random.value * prefabList.Count), prefabList.Count - 1);
                position = transform.position + new Vector3(i * spacing, 0f, j * spacing);
                prefabInstance = new PrefabInstance();
                prefabInstance.position = new Vector2Int(i, j);
                prefabInstance.prefab = Instantiate(prefabList[index]);
                prefabInstance.prefab.transform.position = position;
                prefabInstance.prefab.transform.rotation = transform.rotation;
                prefabInstances.Add(prefabInstance);
            }
        }
    }

    private void ClearInstances()
    {
        for(int i = 0; i < prefabInstances.Count; i++)
        {
            // DestroyImmediate is used because Destroy is not allowed outside play mode.
            DestroyImmediate(prefabInstances[i].prefab);
        }
        prefabInstances.Clear();

    }
}
