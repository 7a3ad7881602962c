/*
 * Serializable mapping from a scene name to a map image name.
 */
using UnityEngine;

[System.Serializable]
public class SceneMapRelation {
    public string scene;
    public string mapImageName;
}
