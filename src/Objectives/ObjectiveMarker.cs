/*
 * Registers this transform at Start as an icon target for one objective stage.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectiveMarker : MonoBehaviour {
    [SerializeField] protected int objectiveID;
    [SerializeField] protected int objectiveStage;

    // Use this for initialization
    void Start()
    {
        ObjectiveManager.instance.RegisterObjectiveMarker(objectiveID, objectiveStage, transform);
    }
}
