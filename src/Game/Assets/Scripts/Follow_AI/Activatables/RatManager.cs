using System.Collections.Generic;
using UnityEngine;

// The level's pool of spare rats: inactive rats wait here until an activatable sends one out.
public class RatManager : Singleton<RatManager>
{
    public List<GameObject> ratPool;

    // A random rat of the pool that is not out already, or null when all are in use
    public GameObject GetARat()
    {
        List<GameObject> availableRats = ratPool.FindAll(rat => rat != null && !rat.activeSelf);
        if (availableRats.Count > 0)
        {
            return availableRats[Random.Range(0, availableRats.Count)];
        }
        return null;
    }
}
