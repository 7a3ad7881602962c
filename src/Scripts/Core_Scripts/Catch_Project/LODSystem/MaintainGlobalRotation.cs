using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class MaintainGlobalRotation : MonoBehaviour
{
    public Vector3 desiredRotation;
    public Transform targetTransform;

    void Start()
    {
        if (targetTransform == null)
            targetTransform = transform;
    }

    void LateUpdate()
    {
        if (targetTransform != null)
        {
            targetTransform.eulerAngles = desiredRotation;
        }
    }


}
