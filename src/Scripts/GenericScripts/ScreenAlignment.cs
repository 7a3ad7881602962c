/*
 * Places this object at the screen-pixel position of a world target plus offset, clamped inside
 * the screen with an edge margin. It also scales the object by the player's distance to that
 * target. OnEnable caches the camera and screen size, Start caches the player, and LateUpdate does
 * the placement.
 */
using UnityEngine;

public class ScreenAlignment : MonoBehaviour
{
    public Camera myCamera;
    public Transform myTargetTransform;
    public Vector3 targetTransformOffset;
    [SerializeField]
    private Vector3 manipulationVector3;

    private Vector2 ScreenSizeToClampTo;
    public Vector2 EdgeBuffer;
    public AnimationCurve distanceScaler;

    private Transform playerTransform;

    public void OnEnable()
    {
        if(myCamera == null)
        {
            myCamera = Camera.main;
        }
        // Screen size is read only here, so a resolution change takes effect on the next enable.
        ScreenSizeToClampTo = new Vector2(Screen.width, Screen.height);
    }

    private void Start()
    {
        if(Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
        {
            playerTransform = Singleton<PlayerManager>.instance.player.transform;
        }
    }

    public void LateUpdate()
    {
        if(myCamera != null && myTargetTransform != null)
        {
            manipulationVector3 = myCamera.WorldToScreenPoint(myTargetTransform.position + targetTransformOffset);
            manipulationVector3 = Clamp(manipulationVector3, ScreenSizeToClampTo, EdgeBuffer);
            transform.position = manipulationVector3;

            if(playerTransform != null)
            {
                if(distanceScaler.length > 0)
                {
                    float tempDistance = Vector3.Distance(playerTransform.position, (myTargetTransform.position + targetTransformOffset));
                    transform.localScale = Vector3.one * distanceScaler.Evaluate(tempDistance);
                }
            }
        }
        else
        {
            // Without a camera or target the object disables itself, which also stops LateUpdate.
            gameObject.SetActive(false);
        }
    }
    public Vector3 Clamp (Vector3 input, Vector2 screenSize, Vector2 buffer)
    {
        Vector3 temp = input;
        temp.x = Mathf.Clamp(temp.x, buffer.x, screenSize.x - buffer.x);
        temp.y = Mathf.Clamp(temp.y, buffer.y, screenSize.y - buffer.y);
        // Negative z means the target is behind the camera, where the projected point comes out
        // mirrored; the flips below undo that mirroring.
        if(input.z < 0)
        {
            //Check if on an edge to decide flip
            if(temp.y == buffer.y || temp.y == screenSize.y - buffer.y)
            {
                //Top or bottom edge clamp on edge
                temp.x = screenSize.x - temp.x;
            }
            else
            {
                // For example, with a 1920-wide screen and a buffer of 50, a clamped x of 400
                // becomes 1870, and any x of 960 or more becomes 50.
                if (temp.x < screenSize.x / 2)
                {
                    temp.x = screenSize.x - buffer.x;
                }
                else
                {
                    temp.x = buffer.x;
                }
            }
            temp.y = screenSize.y - temp.y;
        }
        return temp;
    }
}
