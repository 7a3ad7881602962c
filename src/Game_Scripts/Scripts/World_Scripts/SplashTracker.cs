/*
 * Asks its assigned WaterSplash, when set, to splash at this object's current position.
 */
using UnityEngine;

public class SplashTracker : MonoBehaviour
{
    public WaterSplash myWaterSplash;

    public void CreateBreadcrumb()
    {
        if (myWaterSplash != null)
        {
            myWaterSplash.Splash(this.transform.position);
        }
    }
}
