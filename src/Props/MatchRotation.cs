/*
 * Copies the target's rotation onto this object in LateUpdate, after Update movement. With local
 * set it copies local rotation, which matches world rotation only under equally rotated parents.
 */
using UnityEngine;

public class MatchRotation : MonoBehaviour
{
    public Transform target;
    public bool local;

    public void LateUpdate()
    {
        if(target != null)
        {
            if (local)
            {
                this.transform.localRotation = target.localRotation;
            }
            else
            {
                this.transform.rotation = target.rotation;
            }
        }
    }
}
