/*
 * Tracks each level's completed, unlocked and current-save-spot flags in a serialized LevelData
 * array, rebuilds them from the checkpoint scene and the score sheet, and converts them to and
 * from JSON. Awake and LoadMe both start DelayedDetermination, which waits two end-of-frame yields
 * and then runs DetermineLevelStatus. DetermineLevelStatus first copies scene names from
 * LevelManager's sceneAssociations by array position. The CompleteLevel methods all go through
 * CompleteLevelByIndex, which marks one level completed and unlocks the one after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CMSimpleJSON;
using UnityEngine.SceneManagement;

public class LevelSaveManager : Singleton<LevelSaveManager> {
	public bool logDebug;
	public bool unlockGameOnStart;
	[SerializeField]protected LevelData[] myLevelData;
	public bool hasSave;

	public PlayerManager.Character selectedCharacter = PlayerManager.Character.Sophia;

	protected LevelSaveManager () {
	}

	protected override void Awake () {
		base.Awake ();
		StartCoroutine(DelayedDetermination());
	}

	[ContextMenu("Get Scene Names")]
	public void GetSceneNames() {
		if (myLevelData != null) {
			for (int i = 0; i < myLevelData.Length; i++) {
				// Scene names are paired purely by position, so reordering either list changes
				// which scene each level gets; levels past the end of sceneAssociations keep the
				// sceneName they already had.
				if (myLevelData[i] != null && Singleton<LevelManager>.instance.sceneAssociations.Count > i) {
					myLevelData[i].sceneName = Singleton<LevelManager>.instance.sceneAssociations[i].scene;
				}
			}
		}
	}

	public IEnumerator DelayedDetermination () {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		DetermineLevelStatus();
	}

	[ContextMenu("Determine Level Status")]
	public void DetermineLevelStatus () {
		if (logDebug) {
			Debug.Log ("LevelSavemanager.DetermineLevelStatus()");
		}

		GetSceneNames ();

		hasSave = false;

		string saveSpotScene = Singleton<SaveManager>.instance.CheckpointScene();
		bool currentSaveSpotIdentified = false;

		if (myLevelData != null) {
			// The loop runs from the last level down, so the save spot is the highest index whose
			// sceneName matches the checkpoint scene. Once it is found, currentSaveSpotIdentified
			// stays true for every lower index and unlocks them below. Example: with five levels
			// and the checkpoint in index 3, index 4 is not the save spot, index 3 is, and indices
			// 2, 1 and 0 are unlocked.
			for (int i = myLevelData.Length - 1; i >= 0; i--) {
				if (myLevelData [i] != null) {
					if (!currentSaveSpotIdentified && saveSpotScene == myLevelData [i].sceneName) {
						currentSaveSpotIdentified = true;
						hasSave = true;
						myLevelData [i].currentSaveSpot = true;
					}
					else {
						myLevelData [i].currentSaveSpot = false;
					}

					// if the score sheet has this level recorded
					if (Singleton<ScoreSheetManager>.instance_Initialised && Singleton<ScoreSheetManager>.instance.levelTimeRecords.Count > i && Singleton<ScoreSheetManager>.instance.levelTimeRecords[i].sceneName == myLevelData[i].sceneName && Singleton<ScoreSheetManager>.instance.levelTimeRecords[i].bestTime > 0) {
						myLevelData[i].completed = true;
					}
					// if it's not, but we're doing a global unlock, mark it done
					else if (unlockGameOnStart) {
						myLevelData[i].completed = true;
					}

					// is this level is in the past, mark it completed
					if (currentSaveSpotIdentified || myLevelData [i].completed || myLevelData [Mathf.Max (0, i - 1)].completed) {
						myLevelData [i].unlocked = true;
					}
					// if we're doing a global unlock, mark it done
					else if (unlockGameOnStart) {
						myLevelData[i].unlocked = true;
					}

					if (logDebug) {
						Debug.Log ("Loading Level '" + myLevelData [i].name + "'\n" +
							"Complete: " + myLevelData [i].completed + "\n" +
							"Unlocked: " + myLevelData [i].unlocked);
					}
				}
			}
		}
	}

	[ContextMenu("Move Levels Up 1")]
	public void MoveLevelsUpOne () {
		// Each entry takes the reference of the one after it, so the first entry is dropped and
		// the last two slots end up holding the same LevelData.
		if (myLevelData != null && myLevelData.Length > 1) {
			for (int i = 1; i < myLevelData.Length; i++) {
				myLevelData [i - 1] = myLevelData [i];
			}
		}
	}

	[ContextMenu("Reset Level Status")]
	public void ResetLevelStatus () {
		for (int i = 0; i < myLevelData.Length; i++) {
			myLevelData [i].completed = false;
			// After a reset only the first level is unlocked.
			myLevelData [i].unlocked = i == 0;
		}
	}

	/// <summary>
	/// Writes "l" as the level count and then N, SN, C and U keys suffixed with the index, with the
	/// flags stored as "1" or "0". Two levels give l, N0, SN0, C0, U0, N1, SN1, C1, U1. An
	/// exception is logged and the partly filled object is returned.
	/// </summary>
	public JSONClass SaveMe() {
		JSONClass jsonData = new JSONClass ();
		
		try {
			jsonData ["l"] = myLevelData.Length.ToString();

			for (int i = 0; i < myLevelData.Length; i++) {
				jsonData ["N" + i] = myLevelData [i].name;
				jsonData ["SN" + i] = myLevelData [i].sceneName;

				if (myLevelData [i].completed) {
					jsonData ["C" + i] = 1.ToString();
				} else {
					jsonData ["C" + i] = 0.ToString();
				}

				if (myLevelData [i].unlocked) {
					jsonData ["U" + i] = 1.ToString();
				} else {
					jsonData ["U" + i] = 0.ToString();
				}
			}
		} catch (System.Exception e) {
			Debug.LogError ("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + gameObject.name + " while saving persistent: " + e.Message + "</color>", gameObject);
		}
		
		return jsonData;
	}

	/// <summary>
	/// Reads up to the stored count but skips indices past the array, so a save with more levels
	/// than the array loses the extra levels. The level name is not restored. Index 0 is always
	/// unlocked. Any error is rethrown wrapped in a new exception, which skips the status refresh.
	/// </summary>
	public void LoadMe(JSONNode loadedData) {
		if (myLevelData != null) {
			try {
				for (int i = 0; i < loadedData ["l"].AsInt; i++) {
					if (myLevelData.Length > i) {
						myLevelData [i].sceneName = loadedData ["SN" + i];

						myLevelData [i].completed = loadedData ["C" + i].AsInt == 1;
						myLevelData [i].unlocked = loadedData ["U" + i].AsInt == 1 || i == 0;
					}
				}
			} catch (Exception e) {
				throw new System.Exception ("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + gameObject.name + " while loading persistent: " + e.Message + "</color>");
			}

			StartCoroutine(DelayedDetermination());
		}


	}

	public LevelData GetLevelByIndex(int index) {
		// Returns null when the index is past the end.
		if (null != myLevelData && myLevelData.Length > index) {
			return myLevelData[index];
		}

		return null;
	}

	/// <summary>
	/// Returns the first level in array order whose scene name matches, or null when none matches
	/// or the name is null or empty.
	/// </summary>
	public LevelData GetLevelBySceneName(string sceneName) {
		LevelData foundLevel = null;

		if (null != myLevelData && false == String.IsNullOrEmpty(sceneName)) {
			for (int i = 0; i < myLevelData.Length; i++) {
				if (null != myLevelData[i] && myLevelData[i].sceneName == sceneName) {
					foundLevel = myLevelData[i];
					break;
				}
			}
		}

		return foundLevel;
	}

	public void CompleteLevelBySceneName(string sceneName) {
		if (null != myLevelData && 0 != myLevelData.Length && false == System.String.IsNullOrEmpty(sceneName)) {
			for (int i = 0; i < myLevelData.Length; i++) {
				if (sceneName == myLevelData[i].sceneName) {
					CompleteLevelByIndex(i);
					return;
				}
			}
		}
	}

	public void CompleteLevelByLevelName(string levelName) {
		if (null != myLevelData && 0 != myLevelData.Length && false == System.String.IsNullOrEmpty(levelName)) {
			for (int i = 0; i < myLevelData.Length; i++) {
				if (levelName == myLevelData[i].name) {
					CompleteLevelByIndex(i);
					return;
				}
			}
		}
	}

	public void CompleteLevelByIndex(int index) {
		if (null != myLevelData && myLevelData.Length > index) {
			myLevelData[index].completed = true;
			// The last level has no successor, so it is only marked completed.
			if (myLevelData.Length > index + 1) {
				myLevelData[index + 1].unlocked = true;
			}
		}
	}

	public void CompleteCurrentLevel() {
		CompleteLevelBySceneName(SceneManager.GetActiveScene().name);
	}

	public void CompleteAllLevels() {
		if (null != myLevelData) {
			for (int i = 0; i < myLevelData.Length; i++) {
				myLevelData[i].completed = true;
				myLevelData[i].unlocked = true;
			}
		}
	}
}
