/*
 * Ticking findObjects runs one scan on the next Update, in edit or play mode, and then clears the
 * flag. Each GameObject on layerIndex is logged, those whose Collider is a trigger are collected
 * into objectsInLayer, and totals on and off the layer are logged.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class FindByLayer : MonoBehaviour
{
    public bool findObjects;
    public int layerIndex;

    public List<GameObject> objects;
    public List<GameObject> objectsInLayer;

    private int onLayer;
    private int offLayer;

    private void Update()
    {
        if (findObjects)
        {
            onLayer = 0;
            offLayer = 0;
            // FindObjectsOfType skips inactive objects, so they are not counted on or off the
            // layer.
            objects = FindObjectsOfType<GameObject>().ToList();
            objectsInLayer = new List<GameObject>();
            for (int i = 0; i < objects.Count; i++)
            {
                if (objects[i].layer == layerIndex)
                {
                    Debug.Log(objects[i].gameObject, objects[i].gameObject);
                    Collider col = objects[i].GetComponent<Collider>();
                    // Only the Collider that GetComponent returns is checked, so an object is left
                    // out if that collider isn't a trigger, even when another one is.
                    if (col != null)
                    {
                        if (col.isTrigger)
                            objectsInLayer.Add(objects[i]);
                    }
                    onLayer++;
                }
                else
                {
                    offLayer++;
                }
            }
            Debug.Log("On layer (" + LayerMask.LayerToName(layerIndex) + "): " +  onLayer);
            Debug.Log("Off layer(" + LayerMask.LayerToName(layerIndex) + "): " + offLayer);
            findObjects = false;
        }
    }
}
