using UnityEngine;

// Switches the player's view between first person and free third person by turning on the matching camera.
public class SwitchCameraStyle : MonoBehaviour
{
    public enum CameraStyle
    {
        First,
        ThirdFree
    }

    public CameraStyle currentStyle = CameraStyle.ThirdFree;
    public GameObject firstPersonCamera;
    public GameObject thirdFreeCamera;

    private void Start()
    {
        SwitchStyleTo(currentStyle);
    }

    public void SwitchStyleTo(CameraStyle newStyle)
    {
        currentStyle = newStyle;
        if (firstPersonCamera != null)
        {
            firstPersonCamera.SetActive(newStyle == CameraStyle.First);
        }
        if (thirdFreeCamera != null)
        {
            thirdFreeCamera.SetActive(newStyle == CameraStyle.ThirdFree);
        }
    }
}
