/*
 * Fades point lights in and out by their distance to the camera. Start captures each enabled point
 * light that is not in the ignore list, wrapping it with its starting intensity. Update tells each
 * wrapper whether the main camera is within lightCullingDistance, and the wrapper advances a
 * four-state fade. Lights created after Start are never handled, and nothing runs if Awake found
 * no main camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Toggle lights by their distance to the camera.
/// </summary>
public class ToggleLightsByDistance : MonoBehaviour
{
	[SerializeField]
	private int lightCullingDistance;
	[SerializeField]
	private float timeToTurnOn = 1f;
	[SerializeField]
	private float timeToTurnOff = 0.5f;
	[SerializeField]
	private List<Light> lightsToIgnore;

	private List<LightToggle> lights;

	private Camera mainCamera;
	private Transform mainCameraTransform;

	/// <summary>
	/// These fields are static, so all instances share the fade durations; the last Awake to run
	/// sets them.
	/// </summary>
	private static float turnOnTime;
	private static float turnOffTime;

	private void Awake()
	{
		if (lightsToIgnore == null)
			lightsToIgnore = new List<Light>();

		lights = new List<LightToggle>();

		mainCamera = Camera.main;
		if (mainCamera != null)
			mainCameraTransform = mainCamera.transform;

		turnOnTime = timeToTurnOn;
		turnOffTime = timeToTurnOff;
	}

	private void Start()
	{
		List<Light> pointLights = FindObjectsOfType<Light>().Where(obj => obj.type == LightType.Point && obj.enabled && !lightsToIgnore.Contains(obj)).ToArray().ToList();

		foreach (Light pointLight in pointLights)
			lights.Add(new LightToggle(pointLight, pointLight.intensity));
	}

	private void Update()
	{
		if (mainCameraTransform == null)
			return;

		foreach (LightToggle light in lights)
		{
			// The comparison is inclusive: a light exactly lightCullingDistance away counts as in
			// range.
			bool inRange = Vector3.Distance(light.lightTransform.position, mainCameraTransform.position) <= lightCullingDistance;
			light.UpdateLight(inRange);
		}
	}

	[Serializable]
	private class LightToggle
	{
		private enum LightState
		{
			TurningOn,
			TurningOff,
			Enabled,
			Disabled
		}

		public Transform lightTransform;

		private Light light;

		private float initialIntensity;
		private float transitionTime;

		private LightState myState;

		public LightToggle(Light light, float initialIntensity)
		{
			this.light = light;
			this.initialIntensity = initialIntensity;
			myState = light.enabled ? LightState.Enabled : LightState.Disabled;

			lightTransform = this.light.transform;
		}

		public void UpdateLight(bool inRange)
		{
			if (inRange && myState != LightState.Enabled)
			{
				if(myState == LightState.Disabled)
				{
					// A disabled light is switched on at zero intensity so the fade starts from
					// darkness.
					light.intensity = 0;
					light.enabled = true;
				}

				if (myState != LightState.TurningOn)
				{
					// The fade resumes from the current brightness: at half intensity with a
					// turnOnTime of 1, transitionTime starts at 0.5, leaving half a second.
					transitionTime = (light.intensity / initialIntensity) * turnOnTime;
					myState = LightState.TurningOn;
				}

				transitionTime += Time.deltaTime;
				light.intensity = Mathf.Lerp(0f, initialIntensity, transitionTime / turnOnTime);

				if (transitionTime >= turnOnTime)
				{
					myState = LightState.Enabled;
				}
			}
			else if (!inRange && myState != LightState.Disabled)
			{
				if (myState != LightState.TurningOff)
				{
					// Mirrors the fade-in: at a quarter intensity with a turnOffTime of 0.5,
					// transitionTime starts at 0.375, leaving 0.125 seconds.
					transitionTime = (1 - (light.intensity / initialIntensity)) * turnOffTime;
					myState = LightState.TurningOff;
				}

				transitionTime += Time.deltaTime;
				light.intensity = Mathf.Lerp(initialIntensity, 0, transitionTime / turnOffTime);

				if(transitionTime >= turnOffTime)
				{
					myState = LightState.Disabled;
					// Only a finished fade-out disables the light, so an interrupted fade leaves
					// it enabled.
					light.enabled = false;
				}
			}
		}
	}
}
