using UnityEngine;
using UnityEngine.Timeline;


/// <summary>
/// Checks for tracked items that enter it's collider and emits a splash particle at the current position of tracked items.
/// </summary>
public class WaterSplash : MonoBehaviour
{
    [SerializeField]
    public ParticleSystem splashPE;

    private SplashTracker tempTracker;
    public void OnTriggerEnter(Collider c)
    {
        // Each entry adds a tracker. OnTriggerExit destroys the one GetComponent finds.
        tempTracker = c.gameObject.AddComponent<SplashTracker>();
        tempTracker.myWaterSplash = this;
        tempTracker.CreateBreadcrumb();
        tempTracker = null;
    }

    public void OnTriggerExit(Collider c)
    {
        tempTracker = c.gameObject.GetComponent<SplashTracker>();
        if (tempTracker != null)
        {
            Destroy(tempTracker);
        }
    }

    /// <summary>
    /// One particle system is reused: it is moved to the splash point, then emits a single
    /// particle.
    /// </summary>
    public void Splash(Vector3 splashPosition)
    {
        if (splashPE != null)
        {
            //Used so that the splash does not occur at foot level.
            splashPosition.y = splashPE.transform.position.y;

            splashPE.transform.position = splashPosition;
            splashPE.Emit(1);
        }
    }
}
