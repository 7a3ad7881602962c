/*
 * Handles what happens to the owl's captured rats. ScatterRats detaches this object, hides the
 * ragdoll, and places the extra rats on the given points. Each placed rat faces the new center,
 * and a coroutine then plays their animations one at a time. DropRat places the ragdoll dropHeight
 * above this object with a random rotation and shows it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OwlVictimManagement : MonoBehaviour
{
    [Header("Ragdoll Drop")]
    public float dropHeight;
    public GameObject ragdoll;
    public Rigidbody ragdollRoot;
    public List<ThrownRatAnimatorOperator> extraRats;

    public void ScatterRats(Vector3 newCenterPoint, List<Vector3> targetPoints)
    {
        Debug.Log("Scatter " + (targetPoints != null ? targetPoints.Count : 0) + " rats!");
        // Detaching first makes the positions set below world positions that no parent movement
        // can shift.
        if (transform.parent != null) transform.SetParent(null);

        if (ragdoll != null)
        {
            ragdoll.SetActive(false);
        }

        transform.position = newCenterPoint;

        // When there are fewer points than rats, only the first rats get a point and the rest are
        // hidden, so the active rats always come first in the list.
        for (int i = 0; i < extraRats.Count; i++)
        {
            if (targetPoints != null && targetPoints.Count > i)
            {
                extraRats[i].transform.position = targetPoints[i];
                extraRats[i].transform.LookAt(transform);
                // Scaling by Vector3.up keeps only the yaw; for example, angles (10, 45, 5) become
                // (0, 45, 0), so the rat turns toward the center without tilting.
                extraRats[i].transform.localEulerAngles = Vector3.Scale(extraRats[i].transform.localEulerAngles, Vector3.up);
                extraRats[i].gameObject.SetActive(true);
            }
            else
            {
                extraRats[i].gameObject.SetActive(false);
            }
        }

        StartCoroutine(SequentiallyTossRats());
    }

    [Header("Leftover Tossers")]
    public float interval = 0.5f;

    IEnumerator SequentiallyTossRats()
    {
        // The loop stops at the first missing or hidden rat. Because ScatterRats activates the
        // first rats in order, this plays exactly the placed ones.
        for (int i = 0; i < extraRats.Count; i++)
        {
            if (extraRats[i] != null && extraRats[i].gameObject.activeInHierarchy)
            {
                extraRats[i].PlayMainAnimation();
                yield return null;
                yield return new WaitForSeconds(interval);
            }
            else
                break;
        }
        
        yield return null;
    }

    public void DropRat()
    {
        Debug.Log("Drop my rat!");
        // The ragdoll is hidden while its position, velocity and rotation are reset, and it is
        // shown only after the root is in place.
        if (ragdoll != null && ragdollRoot != null)
        {
            ragdoll.SetActive(false);
            ragdoll.transform.localPosition = Vector3.zero;
            ragdollRoot.velocity = Vector3.zero;
            ragdollRoot.transform.position = transform.position + (Vector3.up * dropHeight);
            ragdollRoot.transform.localRotation = Random.rotation;
            ragdoll.SetActive(true);
        }
    }
}
