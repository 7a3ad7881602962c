/*
 * Tracks the death areas the player stands in and kills the player when time runs out. Entering a
 * timed area counts deathTimer down from that area type's timeToDeath. Meanwhile an overlay fades
 * in toward fadeAlphaMax, a death camera copied from the main camera takes over, tool and notebook
 * controls are disabled, and a start sound and rumble play. Leaving every area refills the timer
 * and fades the overlay back out. At zero, PlayerDeath sends analytics, plays audio, rumbles and
 * reloads the last soft checkpoint. Checkpoint resets and scene unloads clear everything, and
 * Start must run first because it creates the area list.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DeathManager : Singleton<DeathManager> {

	/// <summary>
	/// Each value's integer position indexes deathAreaTypeData, so Fall (3) reads entry 3;
	/// reordering or inserting values shifts which entry a cause uses.
	/// </summary>
	public enum PlayerDeathCause {
		Unknown,
		Freezing,
		Slough,
		Fall,
		Capture,
		Arrow,
		ScumsnoutMace,
		ScumsnoutRock,
		ScumsnoutCharge,
		CaptainSnow
	}

	// Properties set in editor
	public bool logDebug;

	[Range(0f, 1f)]
	public float deathRumbleLowIntensity;

	[Range(0f, 1f)]
	public float deathRumbleHighIntensity;

	[Range(0f, 1f)]
	public float waterRumbleLowIntensity;

	[Range(0f, 1f)]
	public float waterRumbleHighIntensity;

	public float fadeAlphaMax = 0.5f;
	
	public float deathRumbleDuration = 0.1f;
	
	/// <summary>
	/// Causes past the end of this list fall back to entry 0, so it needs at least one entry.
	/// </summary>
	[FormerlySerializedAs("slowDeathTypeData")] public List<DeathAreaTypeData> deathAreaTypeData;
	public CinemachineVirtualCamera deathCamera;
	public Image fadeImage;

	// Private state
	private List<PlayerDeathArea> currentDeathAreas;
	/// <summary>
	/// Set only by the first area entered while none were tracked; overlapping areas entered later
	/// do not change it.
	/// </summary>
	private PlayerDeathCause currentDeathAreaType;
	/// <summary>
	/// Remaining seconds: falls while inside an area and rises back toward currentTimeToDeath once
	/// outside.
	/// </summary>
	private float deathTimer;
	private float currentTimeToDeath;
	private Camera mainCam;
	private float normalizedPercent;
	private float testPercent;
	private Color fadeImageColor;
	private DarkTonic.MasterAudio.PlaySoundResult soundResult;
	
	private RumbleManager.RumbleEvent waterRumbleEvent;

	[Serializable]
	public struct DeathAreaTypeData {
		public float timeToDeath;
		public Sprite fadeSprite;

		[DarkTonic.MasterAudio.SoundGroup]
		public string sophiaStartSound;

		[DarkTonic.MasterAudio.SoundGroup]
		public string liamStartSound;

		[DarkTonic.MasterAudio.SoundGroup]
		public string finishedSound;
	}

	protected DeathManager() {
	}

#region Event System Functions

	private void OnEnable() {
		SaveManager.checkPointReset += SaveManager_checkPointReset;
		SceneManager.sceneUnloaded += SceneManagerOnSceneUnloaded;
	}

	private void OnDisable() {
		SaveManager.checkPointReset -= SaveManager_checkPointReset;
		SceneManager.sceneUnloaded -= SceneManagerOnSceneUnloaded;
	}

	private void SaveManager_checkPointReset() {
		ResetDeathManager();
	}

	private void SceneManagerOnSceneUnloaded(Scene arg0) {
		ResetDeathManager();
	}

	/// <summary>
	/// Re-enables the controls the death camera disabled and hides that camera, so a reload never
	/// leaves them stuck.
	/// </summary>
	private void ResetDeathManager() {
		deathTimer = 0.0f;
		currentTimeToDeath = 0.0f;
		ResetTimerDependents();
		currentDeathAreas.Clear();
		deathCamera.gameObject.SetActive(false);
		ControlManager.instance.EnablePlayerControls(this, ControlManager.ControlType.Tools,
			ControlManager.ControlType.Notebook);
	}

	// Use this for initialization
	void Start() {
		currentDeathAreas = new List<PlayerDeathArea>();
		deathTimer = 0.0f;
		currentTimeToDeath = 0.0f;
		ResetTimerDependents();
	}
	
	// Update is called once per frame
	void Update() {
		if (currentDeathAreas.Count > 0) {
			// Once the timer reaches zero it stays there, so death fires once per countdown even
			// if the area list stays non-empty.
			if (deathTimer > 0.0f) {
				deathTimer -= Time.deltaTime;

				if (deathTimer <= 0.0f) {
					deathTimer = 0.0f;
					PlayerDeath(currentDeathAreaType);
				}

				UpdateTimerDependents();
			}
		}
		else if (deathTimer < currentTimeToDeath) {
			deathTimer += Time.deltaTime;

			if (deathTimer >= currentTimeToDeath) {
				deathTimer = currentTimeToDeath;
			}

			UpdateTimerDependents();
		}
	}

#endregion

#region Deaths
	
	public void PlayerDeath() {
		PlayerDeath(PlayerDeathCause.Unknown);
	}
	
	public void PlayerDeath(PlayerDeathCause cause) {
		// Analytics are sent only for a known cause, under the NonHeatmaps analytics type and with
		// a valid player.
		if (cause != PlayerDeathCause.Unknown && Singleton<AnalyticsManager>.instance.currentAnalyticsType == AnalyticsManager.AnalyticsType.NonHeatmaps) {
			if (Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer) {
				// Send the analytics event
				string eventName = "Player_Death";
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("Scene", SceneManager.GetActiveScene().name);
				data.Add("Cause", cause.ToString());
				AnalyticsEvent.Custom(eventName, data);
			}
		}

		PlayPlayerDeathAudio(cause);
		
		// The continuous area rumble is stopped first so it does not outlast the short death
		// rumble.
		if (waterRumbleEvent != null) {
			RumbleManager.instance.RemoveRumbleEvent(waterRumbleEvent);
			waterRumbleEvent = null;
		}
		
		RumbleManager.instance.AddRumbleEvent(deathRumbleLowIntensity, deathRumbleHighIntensity, deathRumbleDuration);
		
		SaveManager.instance.LoadLastSoftCheckpoint();
	}
	
	/// <summary>
	/// The sound comes from the current area type, not from cause: an instant Fall while inside a
	/// timed Freezing area plays Freezing's finished sound.
	/// </summary>
	private void PlayPlayerDeathAudio(PlayerDeathCause cause) {
		switch (cause) {
			default:
				break;

			case PlayerDeathCause.Freezing:
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(GetCurrentDeathAreaTypeData().finishedSound);
				break;

			case PlayerDeathCause.Slough:
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(GetCurrentDeathAreaTypeData().finishedSound);
				break;
				
			case PlayerDeathCause.Fall:
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(GetCurrentDeathAreaTypeData().finishedSound);
				break;
		}
	}
	
#endregion

#region Timer Functions

	private void UpdateTimerDependents() {
		// Example: timer 2 of 8 gives 0.25, so alpha is Lerp(0.5, 0, 0.25) = 0.375 when
		// fadeAlphaMax is 0.5. The guard avoids dividing by zero.
		normalizedPercent = (currentTimeToDeath > 0.0f) ? Mathf.Clamp01(deathTimer / (currentTimeToDeath)) : 0.0f;
		
		fadeImageColor = fadeImage.color;
		fadeImageColor.a = Mathf.Lerp(fadeAlphaMax, 0.0f, normalizedPercent);
		fadeImage.color = fadeImageColor;
	}

	/// <summary>
	/// No null check here, so fadeImage must be assigned before Start.
	/// </summary>
	private void ResetTimerDependents() {
		normalizedPercent = 0.0f;
		
		fadeImageColor = fadeImage.color;
		fadeImageColor.a = 0.0f;
		fadeImage.color = fadeImageColor;
	}

#endregion

#region Type and Area Functions

	private DeathAreaTypeData GetCurrentDeathAreaTypeData() {
		return GetDeathAreaTypeData(currentDeathAreaType);
	}

	private DeathAreaTypeData GetDeathAreaTypeData(PlayerDeathCause cause) {
		int val = (int) cause;

		if (val < deathAreaTypeData.Count) {
			return deathAreaTypeData[val];
		}

		return deathAreaTypeData[0];
	}
	
	public void PlayerEnteredDeathArea(PlayerDeathArea area) {
		if (logDebug) {
			Debug.Log("DeathManager.PlayerEnteredDeathArea(" + area.name + ")", area);
		}
		
		if(area != null) {
			// Instant areas, and types with no positive time, kill immediately and are never
			// tracked.
			if (area.instant || GetDeathAreaTypeData(area.myType).timeToDeath <= 0.0f) {
				PlayerDeath(area.myType);
			}
			else if (!currentDeathAreas.Contains(area)) {
				currentDeathAreas.Add(area);

				// A full timer means no countdown is under way, so the new type's time is loaded.
				// Otherwise a partly refilled timer is kept: with time 5, leaving at 2 and
				// re-entering a second later resumes from 3. On first entry both values are 0, so
				// this is true.
				bool starting = deathTimer == currentTimeToDeath;

				// Only the first overlapping area sets up type, sprite, camera, sound and rumble.
				if (currentDeathAreas.Count == 1) {
					currentDeathAreaType = area.myType;

					if (fadeImage != null) {
						fadeImage.sprite = GetCurrentDeathAreaTypeData().fadeSprite;
					}

					currentTimeToDeath = GetCurrentDeathAreaTypeData().timeToDeath;

					if (starting) {
						deathTimer = currentTimeToDeath;
					}

					// Copying pose and lens makes the switch start from the player's current view.
					// Controls are disabled only if the camera is actually activated.
					if (deathCamera != null) {
						if (mainCam == null) {
							mainCam = Camera.main;
						}

						if (mainCam != null) {
							deathCamera.transform.position = mainCam.transform.position;
							deathCamera.transform.rotation = mainCam.transform.rotation;
							deathCamera.m_Lens.FieldOfView = mainCam.fieldOfView;
							deathCamera.m_Lens.NearClipPlane = mainCam.nearClipPlane;
							deathCamera.m_Lens.FarClipPlane = mainCam.farClipPlane;

							if(PlayerManager.instance.validPlayer) {
								deathCamera.LookAt = PlayerManager.instance.playerMovement.transform;
							}

							deathCamera.gameObject.SetActive(true);

							ControlManager.instance.DisablePlayerControls(this,
								ControlManager.ControlType.Tools,
								ControlManager.ControlType.Notebook);
						}
					}

					if (Singleton<PlayerManager>.instance_Initialised && PlayerManager.instance.validPlayer) {
						// A start sound still playing from an earlier entry is not restarted.
						if (soundResult == null || !soundResult.ActingVariation.IsPlaying) {
							PlayerManager.Character pc = Singleton<PlayerManager>.instance.playerCharacter;

							switch (pc) {
								case PlayerManager.Character.Liam:
									if (logDebug) {
										Debug.Log("DeathManager playing Liam freezing sound.");
									}

									soundResult = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(GetCurrentDeathAreaTypeData().liamStartSound,
										PlayerManager.instance.playerMovement.transform);
									break;

								case PlayerManager.Character.Sophia:
									if (logDebug) {
										Debug.Log("DeathManager playing Sophia freezing sound.");
									}

									soundResult = DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform(GetCurrentDeathAreaTypeData().sophiaStartSound,
										PlayerManager.instance.playerMovement.transform);
									break;
							}
						}
					}

					if (waterRumbleEvent == null) {
						// The rumble lasts the full countdown length and is removed on death or on
						// leaving all areas.
						waterRumbleEvent = RumbleManager.instance.AddRumbleEvent(waterRumbleLowIntensity, waterRumbleHighIntensity, currentTimeToDeath);
					}
				}
			}
			
			// Saving is aborted for every non-null area entered, instant ones included.
			SaveManager.instance.AbortSave();
		}
	}

	 public void PlayerExitedDeathArea(PlayerDeathArea area) {
		if (logDebug) {
			Debug.Log("DeathManager.PlayerExitedDeathArea(" + area.name + ")", area);
		}
		
		// Untracked areas, such as instant ones, are ignored. Leaving the last area restores
		// camera, controls and rumble, and Update then refills the timer.
		if (currentDeathAreas.Contains(area)) {
			currentDeathAreas.Remove(area);
			
			if (currentDeathAreas.Count == 0) {
				deathCamera.gameObject.SetActive(false);
				
				ControlManager.instance.EnablePlayerControls(this,
					ControlManager.ControlType.Tools,
					ControlManager.ControlType.Notebook);

				if (waterRumbleEvent != null) {
					RumbleManager.instance.RemoveRumbleEvent(waterRumbleEvent);
					waterRumbleEvent = null;
				}
			}
		}
	}

#endregion
}
