using UnityEngine;

/// <summary>
/// Sums distance walked between footstep events and reports it in batches to the achievement stats.
/// </summary>
public class DistanceTracker : MonoBehaviour {

	public bool debug;
	public Vector3 lastStep = Vector3.zero;
	public float lastStepDistance;
	public float minReportingDistance;

	public void RightFootBreadcrumb() {
		CreateBreadcrumb();
	}

	public void LeftFootBreadcrumb() {
		CreateBreadcrumb();
	}

	public void CreateBreadcrumb() {
		// Vector3.zero means there is no previous step yet, so the first footstep only records a
		// position.
		if (lastStep != Vector3.zero) {
			// ensure things are relative to our floor, not actual in-air values
			lastStep.y = transform.position.y;

			// track our distance between steps
			lastStepDistance += Vector3.Distance(transform.position, lastStep);
			// Example: with a minimum of 1 and steps of 0.4, the total is reported as 1.2 on the
			// third step, then it starts again from 0.
			if (lastStepDistance > minReportingDistance) {
				if (debug) {
					Debug.Log("Traveled " + lastStepDistance + "m");
				}

				Singleton<AchievementManager>.instance.IncrementStatValue(TrackedStat.Stat.distance_traveled, lastStepDistance);
				lastStepDistance = 0;
			}
		}

		// set and store our steps position to start tracking the next step as a distance traveled
		lastStep = transform.position;
	}
}
