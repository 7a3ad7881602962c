/*
 * Measures frames per second over short unscaled-time windows. For clients randomly placed in the
 * FramesPerSecond group, it keeps a rolling history of sampled FPS and logs the camera position
 * and rotation when the current rate falls well below the history's average. Sampling pauses while
 * the app is out of focus and in the scene named LoadingScene, and each scene change empties the
 * history so averages stay per scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AnalyticsManager : Singleton<AnalyticsManager> {

	public enum AnalyticsType { None, NonHeatmaps, PlayerPosition, FramesPerSecond }
	public bool disableAnalytics;
	public AnalyticsType currentAnalyticsType;

	private float fps;
	private int frameCount;
	private float startTime;
	private float endtime;

	[Header("FPS Measuring")]
	public float fpsMeasurementInterval = 0.5f;

	[Header("FPS Analytics Reporting")]
	public float timeBetweenSamples;
	public int   fpsSampleHistoryMaxSize;
	public int   fpsSampleHistoryMinCountToSendHeatmapEvent;
	public float minPercentOfAverageFPSToSendHeatmapEvent;
	private float nextFPSSampleTime;
	private List<float> fpsSampleHistory;
	private float fpsSampleHistorySum;
	private float fpsSampleHistoryAverage;
	private Transform mainCameraTransform;

	private bool inLoadingScene;
	private bool inFocus;

	#region Unity Functions
	protected AnalyticsManager() {}

	private void OnEnable() {
		SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
	}

	private void OnDisable() {
		SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
	}

	private void SceneManager_activeSceneChanged(Scene oldScene, Scene newScene) {
		inLoadingScene = (SceneManager.GetActiveScene().name == "LoadingScene");
		// Null-conditional because a scene change may arrive before Start allocates the list.
		fpsSampleHistory?.Clear();
	}

	private void OnApplicationFocus(bool focus) {
		inFocus = focus;
		// Restarting the window on a focus change keeps time spent in the background out of the
		// next FPS value.
		NewFPSMeasurementInterval();
		nextFPSSampleTime = Time.unscaledTime + timeBetweenSamples;
	}

	private void Start() {
		ChooseAnalyticsType();
		NewFPSMeasurementInterval();
		nextFPSSampleTime = Time.unscaledTime + timeBetweenSamples;
		fpsSampleHistory = new List<float>(fpsSampleHistoryMaxSize);
	}

	void Update() {
		// only continue if we are in the foreground
		if( !inFocus ) return;

		frameCount++;
		if( Time.unscaledTime >= endtime ) {
			// Divides by the actual elapsed time rather than the interval, e.g. 31 frames over
			// 0.52 s gives about 59.6 FPS.
			fps = frameCount / (Time.unscaledTime - startTime);
			NewFPSMeasurementInterval();
		}

		// if this client is selected for FPS AB testing
		if( currentAnalyticsType == AnalyticsType.FramesPerSecond && !inLoadingScene && Time.unscaledTime >= nextFPSSampleTime ) {
			nextFPSSampleTime = Time.unscaledTime + timeBetweenSamples;

			// only send if we have measured enough samples and we are significantly lower than our average (to save on number of events)
			if( fpsSampleHistory.Count() >= fpsSampleHistoryMinCountToSendHeatmapEvent
				&& fps <= fpsSampleHistoryAverage * minPercentOfAverageFPSToSendHeatmapEvent ) {

				// Reached only with enough samples and fps at or below that fraction of the
				// average; e.g. an average of 60 with 0.8 means 48 or lower. The camera transform
				// is cached after the first lookup.
				if( mainCameraTransform == null ) {
					mainCameraTransform = Camera.main?.transform;
				}

				if( mainCameraTransform != null ) {
					var eventData = new Dictionary<string, object> {
						{"fps", fps}
					};

					Debug.Log($"Pretend send analytics event (FramesPerSecond)\nFPS: {fps}\nPos: {mainCameraTransform.position.ToString()}\nRot: {mainCameraTransform.eulerAngles.ToString()}");
				}
			}

			// crop the list if necessary
			while( fpsSampleHistory.Count >= fpsSampleHistoryMaxSize ) {
				// Drops the oldest samples until there is room, keeping the running sum equal to
				// the list total; the current fps is judged against earlier samples before it is
				// added.
				fpsSampleHistorySum -= fpsSampleHistory[0];
				fpsSampleHistory.RemoveAt(0);
			}
			fpsSampleHistorySum += fps;
			fpsSampleHistory.Add(fps);
			fpsSampleHistoryAverage = fpsSampleHistorySum / fpsSampleHistory.Count;
		}
	}
	#endregion

	private void ChooseAnalyticsType() {
		if( disableAnalytics) {
			currentAnalyticsType = AnalyticsType.None;
		} else {
			var values = Enum.GetValues(typeof(AnalyticsType)).Cast<AnalyticsType>().ToList();
			// The int overload of Random.Range excludes its upper bound, so one of indices 1 to 3
			// is picked and None only comes from disableAnalytics.
			currentAnalyticsType = values[UnityEngine.Random.Range(1, values.Count)];
		}
		Debug.Log("Analytics Type Chosen: " + currentAnalyticsType.ToString());
	}

	private void NewFPSMeasurementInterval() {
		frameCount = 0;
		startTime = Time.unscaledTime;
		endtime = Time.unscaledTime + fpsMeasurementInterval;
	}
}
