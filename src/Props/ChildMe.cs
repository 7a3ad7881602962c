/*
 * Parents this object under the target at Start, optionally zeroing its local position and
 * rotation so it sits exactly on the target; a null target moves it to the scene root.
 */
using UnityEngine;

public class ChildMe : MonoBehaviour
{
    public Transform target;
    public bool resetPosition = true;
    public bool resetRotation = true;

    protected virtual void Start()
    {
        ChildMeToTarget();
    }

    public void ChildMeToTarget()
    {
        this.transform.SetParent(target);
        if (resetPosition)
        {
            this.transform.localPosition = Vector3.zero;
        }

        if (resetRotation)
        {
            this.transform.localRotation = Quaternion.identity;
        }
    }
}
