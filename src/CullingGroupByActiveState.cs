/*
 * Turns a list of GameObjects on or off depending on whether one sphere around this object is
 * visible to the main camera. OnEnable builds the CullingGroup only once, with a single sphere at
 * the current position and radius, switches the objects off, and then subscribes OnStateChanged.
 * OnDisable unsubscribes and OnDestroy disposes the group. The sphere's position and radius are
 * fixed when it is set, so moving the object or changing the radius needs ResetBoundingSphere.
 */
using System.Collections.Generic;
using UnityEngine;

public class CullingGroupByActiveState : MonoBehaviour
{
    private CullingGroup cullingGroup;
    public float cullingRadius;
    public List<GameObject> objectsToCull;

    private void OnEnable()
    {
        if(cullingGroup == null)
        {
            //Call necessary functions to run culling checks
            cullingGroup = new CullingGroup();
            cullingGroup.targetCamera = Camera.main;

            // The count of 1 limits the visibility checks to this first and only sphere, index 0.
            cullingGroup.SetBoundingSpheres(new BoundingSphere[] { new BoundingSphere(transform.position, cullingRadius) });
            cullingGroup.SetBoundingSphereCount(1);

            // The objects start off and are turned on only when OnStateChanged reports the sphere
            // visible.
            TurnOffObjects();
        }

        // This subscription sits outside the null check so that it runs on every enable, pairing
        // with the unsubscribe in OnDisable, which keeps one handler per enabled period.
        cullingGroup.onStateChanged += OnStateChanged;
    }

    private void OnDisable()
    {
        //Cancel culling calculator when the code is disabled   
        cullingGroup.onStateChanged -= OnStateChanged;
    }

    private void OnDestroy()
    {
        if(cullingGroup != null)
        {
            cullingGroup.Dispose();
        }
    }

    /// <summary>
    /// There is a single sphere, so each event's isVisible decides for the whole list.
    /// </summary>
    private void OnStateChanged(CullingGroupEvent sphere)
    {
        if (sphere.isVisible)
        {
            //Turn on the object
            TurnOnObjects();
        }
        else
        {
            //Turn off the object
            TurnOffObjects();
        }
    }

    private void OnDrawGizmos()
    {
        if (enabled == true)
        {
            Color tColor = Color.yellow;
            // The gizmo is yellow while the sphere is visible or before the group exists, and gray
            // once index 0 is reported hidden.
            if (cullingGroup != null && cullingGroup.IsVisible(0) == false)
                tColor = Color.gray;

            Gizmos.color = tColor;
            Gizmos.DrawWireSphere(transform.position, cullingRadius);
        }
    }

    [ContextMenu("Reset Bounding Sphere")]
    public void ResetBoundingSphere()
    {
        if(cullingGroup != null)
        {
            cullingGroup.SetBoundingSpheres(new BoundingSphere[] { new BoundingSphere(transform.position, cullingRadius) });
            cullingGroup.SetBoundingSphereCount(1);
        }
    }

    [ContextMenu("Turn On Objects")]
    public void TurnOnObjects()
    {
        if(objectsToCull != null)
        {
            for (int i = 0; i < objectsToCull.Count; i++)
            {
                // Null entries are skipped, and the activeSelf check leaves objects that are
                // already active untouched.
                if (objectsToCull[i] != null && !objectsToCull[i].gameObject.activeSelf)
                {
                    objectsToCull[i].gameObject.SetActive(true);
                }
            }
        }
    }

    [ContextMenu("Turn Off Objects")]
    public void TurnOffObjects()
    {
        if(objectsToCull != null)
        {
            for (int i = 0; i < objectsToCull.Count; i++)
            {
                if (objectsToCull[i] != null && objectsToCull[i].gameObject.activeSelf)
                {
                    objectsToCull[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
