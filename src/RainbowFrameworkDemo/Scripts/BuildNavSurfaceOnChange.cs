using UnityEngine;
using UnityEngine.AI;

public class BuildNavSurfaceOnChange : MonoBehaviour
{
    public float lastAngle;
    public float iterationSize;

    public NavMeshSurface myNavSurface;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // lastAngle changes only on a rebuild, so small rotations add up until their total passes
        // iterationSize.
        if (Mathf.Abs(lastAngle - transform.localEulerAngles.z) > iterationSize)
        {
            // With no existing data nothing is built and lastAngle is kept.
            if (myNavSurface.navMeshData != null)
            {
                lastAngle = transform.localEulerAngles.z;
                myNavSurface.BuildNavMesh();
            }
        }
    }
}
