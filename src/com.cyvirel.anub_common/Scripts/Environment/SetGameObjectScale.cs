/*
 * On activation, replaces setObjectSize's local scale with setLocalScale rather than multiplying
 * it; the object must be assigned.
 */
using UnityEngine;

public class SetGameObjectScale : Activatable
{
    public GameObject setObjectSize;
    public Vector3 setLocalScale;

    protected override void VirtualActivate()
    {
        if (debug)
            Debug.Log("SetGameObjectScale.VirtualActivate()", this);

        setObjectSize.transform.localScale = setLocalScale;
    }
}
