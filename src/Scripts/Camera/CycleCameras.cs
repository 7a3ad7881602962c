/*
 * Pressing Tab shows nextCamera. Releasing Tab hides previousCamera, makes the shown camera the
 * previous one, and advances through the cameras array to the next non-null entry.
 */
using UnityEngine;

public class CycleCameras : MonoBehaviour
{
    public GameObject previousCamera;
    public GameObject nextCamera;
    public GameObject[] cameras;
    public int currentIndex;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            nextCamera.SetActive(true);
        }
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            previousCamera.SetActive(false);

            if (!nextCamera.activeSelf)
            {
                nextCamera.SetActive(true);
            }

            previousCamera = nextCamera;

            if (nextCamera != null && cameras.Length > 0)
            {
                nextCamera = null;
                // Null slots in the array are stepped over, so only assigned cameras are chosen.
                while (nextCamera == null)
                {
                    // The index wraps around; with 3 cameras, currentIndex 2 becomes 0.
                    currentIndex = ++currentIndex % cameras.Length;
                    nextCamera = cameras[currentIndex];
                }
            }
        }
    }
}
