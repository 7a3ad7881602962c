using UnityEngine;

/// <summary>
/// Stores the camera movement threshold and the last position checked for occlusion.
/// </summary>
public class OcclusionChecker : MonoBehaviour
{
    /// <summary>
    /// Minimum distance the camera has to move to trigger a new occlusion check
    /// </summary>
    public float minCheckDistance = 2f;

    /// <summary>
    /// Last position from which we have validated the scene for occlusion
    /// </summary>
    private Vector3 lastCheckPosition;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
