/*
 * On activation, tells the assigned geocache that it has been found, when one is set.
 */
using UnityEngine;

public class PickupGeocacheActivatable : Activatable
{
    public Geocache myGeoCache;

    protected override void VirtualActivate()
    {
        if (myGeoCache != null)
        {
            myGeoCache.GeocacheFound();
        }
    }
}
