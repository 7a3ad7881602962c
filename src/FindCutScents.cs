/*
 * Collects every ScentObject whose myType appears in typesToFind into a serialized list, pairing
 * each type with its GameObject. It runs from the context menu. Resources.FindObjectsOfTypeAll
 * also returns inactive objects and assets outside the scene, so prefabs can appear in the
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FindCutScents : MonoBehaviour
{
    [System.Serializable]
    public class CutScent
    {
        [HideInInspector]
        public string name;
        public ScentManager.ScentObjectType type;
        public GameObject gameObject;

        public CutScent(ScentManager.ScentObjectType type, GameObject gameObject)
        {
            // The name copies the enum value so that list entries carry that label in the
            // Inspector.
            name = type.ToString();
            this.type = type;
            this.gameObject = gameObject;
        }
    }

    public ScentManager.ScentObjectType[] typesToFind = new ScentManager.ScentObjectType[0];
    public List<CutScent> scentObjects;

    [ContextMenu("Find Scent Objects")]
    public void FindScentObjects()
    {
        ScentObject[] temp_ScentObjects = Resources.FindObjectsOfTypeAll<ScentObject>();
        // The list is rebuilt on every run, which discards earlier results and any manual edits.
        scentObjects = new List<CutScent>();

        for (int i = 0; i < temp_ScentObjects.Length; i++)
        {
            if (typesToFind.Contains(temp_ScentObjects[i].myType))
            {
                scentObjects.Add(new CutScent(temp_ScentObjects[i].myType, temp_ScentObjects[i].gameObject));
            }
        }
    }
}
