/*
 * Registers this object with SlingshotManager as a candidate target while the manager is active
 * and the object is on screen, in front of the main camera, within slingshotTargetRange and near
 * the screen centre. AddTarget and RemoveTarget are called only when the object enters or leaves
 * that zone, as tracked by inStickyRange. OnDisable withdraws the object.
 */
using UnityEngine;
using UnityEngine.Events;

public class SlingshotTarget : MonoBehaviour
{
    /// <summary>
    /// Becomes true the first frame targetTransform is away from the position recorded in Start,
    /// and is never cleared; Slingshot passes only such moved targets to its projectile.
    /// </summary>
    public bool trackTarget { get; private set; }

    public Vector3 myScreenCoord;
    public Transform overrideTransform;
    private Vector3 initialPosition;

    public Transform targetTransform
    {
        get
        {
            if (overrideTransform != null)
            {
                return overrideTransform;
            }
            else
            {
                return transform;
            }
        }
    }

    private bool inStickyRange;
    private Camera myCamera;

    private void OnDisable()
    {
        if (SlingshotManager.instance != null)
        {
            SlingshotManager.instance.RemoveTarget(this);
        }
        inStickyRange = false;
    }

    private void Start()
    {
        myCamera = Camera.main;
        initialPosition = targetTransform.position;
    }

    private Vector3 visionTest;
    private void Update()
    {
        if (!trackTarget && targetTransform.position != initialPosition)
        {
            trackTarget = true;
        }
        if (SlingshotManager.instance.activeState && myCamera != null)
        {
            visionTest = myCamera.WorldToViewportPoint(targetTransform.position);
            // Viewport x and y in 0..1 mean on screen, and z is the distance in front of the
            // camera, capped by slingshotTargetRange.
            if (visionTest.x >= 0 && visionTest.y >= 0 && visionTest.x <= 1 && visionTest.y <= 1 && visionTest.z >= 0 && visionTest.z <= SlingshotManager.instance.slingshotTargetRange)
            {
                myScreenCoord = myCamera.WorldToScreenPoint(targetTransform.position);
                // The sticky radius is a percentage of screen width: at 1920 pixels wide and
                // targetStickyRange 10, the target must lie within 192 pixels of the centre.
                if (Vector2.Distance(myScreenCoord, new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)) < SlingshotManager.instance.targetStickyRange * Screen.width / 100f)
                {
                    if (!inStickyRange)
                    {
                        SlingshotManager.instance.AddTarget(this);
                        inStickyRange = true;
                    }
                }
                else if (inStickyRange)
                {
                    SlingshotManager.instance.RemoveTarget(this);
                    inStickyRange = false;
                }
            }
            else if (inStickyRange)
            {
                SlingshotManager.instance.RemoveTarget(this);
                inStickyRange = false;
            }
        }
    }
}
