using System.Collections.Generic;
using UnityEngine;

using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class Geocache : MonoBehaviour
{
	/* define properties */
	// ^^^^^   END OF PROPERTIES   ^^^^^

	/* define accessors */
	// ^^^^^   END OF ACCESSORS    ^^^^^

	/* public variables */
	// ^^^^^   END OF VARIABLES   ^^^^^


	/* private variables */
	// __oo__ END OF DEFINITIONS __oo__

	/* public functions */
	private void Start()
	{
		// Registers in Start so that ProgressionManager knows about every cache in the scene.
		Singleton<ProgressionManager>.instance.RegisterGeocache(this);
	}

	public void GeocacheFound()
	{
		Singleton<ProgressionManager>.instance.GeocacheCollected();
		// The custom event is sent only under the NonHeatmaps analytics type. transform.parent
		// must exist, since its name identifies the cache.
		if (Singleton<AnalyticsManager>.instance.currentAnalyticsType == AnalyticsManager.AnalyticsType.NonHeatmaps)
		{
			AnalyticsEvent.Custom("geocache_found", new Dictionary<string, object>
			{
				{ "scene_name", SceneManager.GetActiveScene().name },
				{ "geocache_name", transform.parent.name },
			});
		}
	}
	// ^^^^^   END OF FUNCTIONS    ^^^^^
}
