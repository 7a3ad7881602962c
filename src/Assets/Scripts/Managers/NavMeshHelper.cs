using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class NavMeshHelper : MonoBehaviour {
    public List<GameObject> navMeshObjectsToShow;
    public List<GameObject> navMeshObjectsToHide;
    public List<Renderer> navMeshObjectsToRender;
    public List<Renderer> navMeshObjectsToNotRender;

    private void Awake() {
        navMeshObjectsToShow = new List<GameObject>();
        navMeshObjectsToHide = new List<GameObject>();

        navMeshObjectsToRender = new List<Renderer>();
        navMeshObjectsToNotRender = new List<Renderer>();
    }
}
