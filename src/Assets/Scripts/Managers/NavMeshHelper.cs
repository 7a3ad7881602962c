/*
 * Holds four inspector lists of objects and renderers. Awake also runs in edit mode and puts an
 * empty list in place of any null one, so code that reads the lists finds an empty list instead of
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class NavMeshHelper : MonoBehaviour {
    public List<GameObject> navMeshObjectsToShow;
    public List<GameObject> navMeshObjectsToHide;
    public List<Renderer> navMeshObjectsToRender;
    public List<Renderer> navMeshObjectsToNotRender;

    private void Awake() {
        if (navMeshObjectsToShow == null) navMeshObjectsToShow = new List<GameObject>();
        if (navMeshObjectsToHide == null) navMeshObjectsToHide = new List<GameObject>();

        if (navMeshObjectsToRender == null) navMeshObjectsToRender = new List<Renderer>();
        if (navMeshObjectsToNotRender == null) navMeshObjectsToNotRender = new List<Renderer>();
    }
}
