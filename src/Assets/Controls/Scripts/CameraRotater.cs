/*
 * Holding the right mouse button turns this object about its local Y axis by horizontal mouse
 * movement times mouseSensitivity, accumulated from its starting rotation.
 */
using UnityEngine;

public class CameraRotater : MonoBehaviour
{
    public float mouseSensitivity = 1f;
    public bool rotating;
    public float currentX;
    public Vector3 myRotation;
    // Start is called before the first frame update
    void Start()
    {
        myRotation = this.transform.localEulerAngles;
        
    }

    // Update is called once per frame
    void Update()
    {
        // Checked before the button, so rotation starts the frame after pressing and stops the
        // frame after release.
        if (rotating)
        {
            myRotation.y += Input.GetAxis("Mouse X") * mouseSensitivity;
            this.transform.localEulerAngles = myRotation;
        }
        
        if (Input.GetMouseButton(1))
        {
            if (!rotating)
            {
                rotating = true;
                currentX = Input.GetAxis("Mouse X") * mouseSensitivity;
            }
        }
        else
        {
            rotating = false;
        }
    }
}
