/*
 * Trigger that re-parents the player and any listed objects to this object's parent while they are
 * inside, so they move with it, and detaches them to the scene root on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParentOnEnterDeParentOnExit : MonoBehaviour
{
    #region Member
    public List<GameObject> parentableObjects;

    void OnEnable()
    {
        if (parentableObjects == null)
            parentableObjects = new List<GameObject>();
    }
    #endregion

    #region Main
    public void OnTriggerEnter(Collider hitMe)
    {
        if (hitMe.tag == "Player" || parentableObjects.Contains(hitMe.gameObject))
            hitMe.transform.parent = transform.parent;
    }


    public void OnTriggerExit(Collider hitMe)
    {
        if (hitMe.tag == "Player" || parentableObjects.Contains(hitMe.gameObject))
            hitMe.transform.parent = null;
    }
    #endregion
}
