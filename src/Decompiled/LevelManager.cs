/*
 * Tracks two sets of integer flags (per level and persistent), runs the level start and completion
 * sequence, chooses the next scene, and awards achievements when a level is completed. Both flag
 * dictionaries follow one pattern: setters add or overwrite and then raise a static event, getters
 * return 0 or false for unknown keys, and save/load pairs write them as a count plus indexed
 * Key_/Value_ entries. When the scene named LoadingScene becomes active, the loading screen is
 * dressed from loadingImages using SceneToLoad, so SceneToLoad must be set before that scene
 * activates. LevelStart sets zeroCheckpointsInLevel, a checkpoint reset clears it, and the
 * achievement checks in LevelComplete read it. Asset bundles load through a coroutine that reports
 * progress, and the bundle is released the next time LoadingScene activates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CMSimpleJSON;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LevelManager : Singleton<LevelManager>
{
	public delegate void LevelStartEvent();

	public delegate void LevelAssetBundleLoaded();

	public delegate void AssetBundleLoadingPercent(float percentage);

	public delegate void LevelCompleteEvent();

	public delegate void LevelFlagUpdate(string flagName, int flagValue);

	public delegate void PersistentFlagUpdate(string flagName, int flagValue);

	public bool debug;

	/// <summary>
	/// Scene loaded by LoadNextScene when no association matches the active scene; an empty string
	/// turns the fallback off.
	/// </summary>
	public string fallbackLevel;

	/// <summary>
	/// Each entry pairs a finished scene with the scene to load next and whether that next scene
	/// comes from an asset bundle; LoadNextScene matches entries by the active scene's exact name.
	/// </summary>
	public List<SceneCompletionAssociation> sceneAssociations;

	/// <summary>
	/// Compared by exact name against loadingImages and the hard-coded loading-audio cases when
	/// LoadingScene becomes active.
	/// </summary>
	public string SceneToLoad;

	/// <summary>
	/// Set by LoadNextScene from the matching association's nextSceneAssetBundle.
	/// </summary>
	public bool assetBundleScene;

	/// <summary>
	/// Assigned when the bundle coroutine finishes and unloaded, then nulled, the next time
	/// LoadingScene becomes active.
	/// </summary>
	public AssetBundle loadedBundle;

	/// <summary>
	/// True from LevelStart until the next checkpoint reset; read at completion for the
	/// achievements that require finishing without one.
	/// </summary>
	public bool zeroCheckpointsInLevel;

	/// <summary>
	/// Cleared at LevelStart and replaced wholesale by LoadMe; missing keys read as 0.
	/// </summary>
	private Dictionary<string, int> levelFlags = new Dictionary<string, int>();

	/// <summary>
	/// Not touched by LevelStart; written by SaveMePersistent and replaced wholesale by
	/// LoadMePersistent.
	/// </summary>
	private Dictionary<string, int> persistentFlags = new Dictionary<string, int>();

	[FormerlySerializedAs("loadingScreen")]
	public Sprite defaultLoadingImage;

	/// <summary>
	/// Searched for the first entry whose name equals SceneToLoad; that entry supplies the sprite
	/// path under Resources/LoadingScreens, the chapter title and an optional MasterAudio sound
	/// group.
	/// </summary>
	public List<LoadingImageAssociation> loadingImages;

	/// <summary>
	/// The events are static, so listeners subscribe without a reference to the singleton; each is
	/// raised only when it has at least one subscriber.
	/// </summary>
	public static event LevelStartEvent levelStartEvent;

	public static event LevelAssetBundleLoaded levelAssetBundleLoaded;

	public static event AssetBundleLoadingPercent assetBundleLoadingPercent;

	public static event LevelCompleteEvent levelCompleteEvent;

	public static event LevelFlagUpdate levelFlagUpdate;

	public static event PersistentFlagUpdate persistentFlagUpdate;

	/// <summary>
	/// Protected, so code outside the class hierarchy cannot create it with new; access goes
	/// through Singleton&lt;LevelManager&gt;.instance.
	/// </summary>
	protected LevelManager()
	{
	}

	private void Start()
	{
	}

	/// <summary>
	/// Paired with OnDisable, so a disabled or destroyed manager leaves no handler on the static
	/// scene and checkpoint events.
	/// </summary>
	private void OnEnable()
	{
		SceneManager.activeSceneChanged += ActiveSceneChanged;
		SaveManager.checkPointReset += SaveManager_checkPointReset;
	}

	private void OnDisable()
	{
		SceneManager.activeSceneChanged -= ActiveSceneChanged;
		SaveManager.checkPointReset -= SaveManager_checkPointReset;
	}

	/// <summary>
	/// Only a change to the scene named LoadingScene sets up the loading screen, but every scene
	/// change ends by re-enabling worldspace highlights when that manager is initialised.
	/// </summary>
	private void ActiveSceneChanged(Scene oldScene, Scene newScene)
	{
		Debug.Log("Active scene changed: " + newScene.name);
		if (newScene.name == "LoadingScene")
		{
			if (loadedBundle != null)
			{
				// Passing false unloads the bundle's file data but leaves objects already loaded
				// from it alive.
				loadedBundle.Unload(unloadAllLoadedObjects: false);
				loadedBundle = null;
			}

			// The UI objects are found by exact name in the loaded scenes; if the image object is
			// not found, the image block is skipped.
			GameObject loadingImageObject = GameObject.Find("BG-Image 2Replace");
			GameObject chapterTitleObject = GameObject.Find("Chapter_Title_To_Replace");
			bool foundLoadingImage = false;
			if (loadingImageObject != null)
			{
				Image loadingImage = loadingImageObject.GetComponent<Image>();
				Text chapterTitleText = chapterTitleObject.GetComponent<Text>();
				if (loadingImage != null)
				{
					// Stays null when no entry matches or when Resources.Load finds nothing at the
					// path, which leads to the black fallback below.
					Sprite sprite = null;
					for (int i = 0; i < loadingImages.Count; i++)
					{
						if (SceneToLoad == loadingImages[i].name)
						{
							foundLoadingImage = true;
							sprite = Resources.Load<Sprite>("LoadingScreens/" + loadingImages[i].imageName);
							chapterTitleText.text = loadingImages[i].chapterTitle;
							if (!string.IsNullOrEmpty(loadingImages[i].soundGroup))
							{
								MasterAudio.PlaySound(loadingImages[i].soundGroup);
							}
							// The break means the first matching entry wins, and any later entries
							// with the same name are ignored.
							break;
						}
					}
					loadingImage.sprite = sprite;
					// White shows the sprite untinted; with no sprite the Image draws a plain
					// black rectangle instead.
					loadingImage.color = sprite != null ? Color.white : Color.black;
				}
			}
			// With no matching entry, the title's parent is hidden so no chapter title is shown;
			// this also happens when the image object or its Image component is missing.
			if (!foundLoadingImage && chapterTitleObject != null && chapterTitleObject.transform.parent != null)
			{
				chapterTitleObject.transform.parent.gameObject.SetActive(value: false);
			}
			LoadAudio loadAudio = UnityEngine.Object.FindObjectOfType<LoadAudio>();
			if (loadAudio != null)
			{
				// Loading audio is chosen from a fixed set of scene names; any other SceneToLoad
				// activates no loading audio object.
				switch (SceneToLoad)
				{
				case "Dev_Level_1_HilltopCamp_Combined":
					if (loadAudio.hilltopLoadingAudio != null)
					{
						loadAudio.hilltopLoadingAudio.gameObject.SetActive(value: true);
					}
					break;
				case "Dev_Level_2_Liligrove_Underground_Catacombs_Combined":
					if (loadAudio.catacombsLoadingAudio != null)
					{
						loadAudio.catacombsLoadingAudio.gameObject.SetActive(value: true);
					}
					break;
				case "Dev_Level_3_LighthouseChase_Combined":
					if (loadAudio.lilygroveLoadingAudio != null)
					{
						loadAudio.lilygroveLoadingAudio.gameObject.SetActive(value: true);
					}
					break;
				}
			}
		}
		// The instance_Initialised check means AllowHighlights is called only when the manager is
		// already set up.
		if (Singleton<WorldspaceIconManager>.instance_Initialised)
		{
			Singleton<WorldspaceIconManager>.instance.AllowHighlights();
		}
	}

	/// <summary>
	/// Any checkpoint reset clears the marker until LevelStart runs again, so the no-checkpoint
	/// achievements cannot be earned for the rest of that level.
	/// </summary>
	private void SaveManager_checkPointReset()
	{
		zeroCheckpointsInLevel = false;
	}

	/// <summary>
	/// Adds or overwrites the value, then raises levelFlagUpdate even when the value has not
	/// changed. A null key throws from the dictionary before any event is raised.
	/// </summary>
	public void SetLevelFlag(string flagKey, int flagValue)
	{
		if (levelFlags.ContainsKey(flagKey))
		{
			levelFlags[flagKey] = flagValue;
		}
		else
		{
			levelFlags.Add(flagKey, flagValue);
		}
		if (LevelManager.levelFlagUpdate != null)
		{
			LevelManager.levelFlagUpdate(flagKey, flagValue);
		}
	}

	/// <summary>
	/// Booleans are stored as 1 or 0; readers treat any non-zero value as true.
	/// </summary>
	public void SetLevelFlag(string flagKey, bool flagValue)
	{
		SetLevelFlag(flagKey, flagValue ? 1 : 0);
	}

	/// <summary>
	/// An unset key and a key set to 0 both return 0 and cannot be told apart.
	/// </summary>
	public int GetLevelFlag(string flagKey)
	{
		if (levelFlags.ContainsKey(flagKey))
		{
			return levelFlags[flagKey];
		}
		return 0;
	}

	public bool GetLevelFlagAsBool(string flagKey)
	{
		if (levelFlags.ContainsKey(flagKey))
		{
			return levelFlags[flagKey] != 0;
		}
		return false;
	}

	/// <summary>
	/// Read, add and write back through SetLevelFlag, so the event carries the new total. Example:
	/// an unset key with increment 3 stores 3, and a later call with -1 stores 2.
	/// </summary>
	public void ModifyLevelFlag(string flagKey, int increment)
	{
		SetLevelFlag(flagKey, GetLevelFlag(flagKey) + increment);
	}

	/// <summary>
	/// Raises no levelFlagUpdate, so listeners are not told about the removed values.
	/// </summary>
	public void ClearLevelFlags()
	{
		levelFlags.Clear();
	}

	[ContextMenu("Print Level Flags")]
	public void PrintLevelFlags()
	{
		// The output order follows dictionary enumeration, not insertion or key order.
		string text = "Flag Count - " + levelFlags.Count + "\n";
		foreach (string key in levelFlags.Keys)
		{
			text += key + " : " + levelFlags[key] + "\n";
		}
		Debug.Log(text, this);
	}

	/// <summary>
	/// The value is read from the dictionary chosen by flagType; an unlisted type leaves it at 0.
	/// The value is then compared with requirement.value. Example: GreaterThanOrEqualTo with value
	/// 2 on an unset flag tests 0 &gt;= 2 and returns false. IsTrue and IsFalse ignore
	/// requirement.value, and an unlisted comparison returns false.
	/// </summary>
	public bool EvaluateLevelFlagRequirement(FlagRequierment requirement)
	{
		int flagValue = 0;
		switch (requirement.flagType)
		{
		case FlagRequierment.FlagType.Level:
			flagValue = GetLevelFlag(requirement.key);
			break;
		case FlagRequierment.FlagType.Persistent:
			flagValue = GetPersistentFlag(requirement.key);
			break;
		}
		switch (requirement.comparisonType)
		{
		case FlagRequierment.ComparisonType.Equals:
			return flagValue == requirement.value;
		case FlagRequierment.ComparisonType.NotEquals:
			return flagValue != requirement.value;
		case FlagRequierment.ComparisonType.GreaterThan:
			return flagValue > requirement.value;
		case FlagRequierment.ComparisonType.GreaterThanOrEqualTo:
			return flagValue >= requirement.value;
		case FlagRequierment.ComparisonType.LessThan:
			return flagValue < requirement.value;
		case FlagRequierment.ComparisonType.LessThanOrEqualTo:
			return flagValue <= requirement.value;
		case FlagRequierment.ComparisonType.IsTrue:
			return flagValue != 0;
		case FlagRequierment.ComparisonType.IsFalse:
			return flagValue == 0;
		default:
			return false;
		}
	}

	/// <summary>
	/// Works like SetLevelFlag on the persistent dictionary, but raises persistentFlagUpdate
	/// instead.
	/// </summary>
	public void SetPersistentFlag(string flagKey, int flagValue)
	{
		if (persistentFlags.ContainsKey(flagKey))
		{
			persistentFlags[flagKey] = flagValue;
		}
		else
		{
			persistentFlags.Add(flagKey, flagValue);
		}
		if (LevelManager.persistentFlagUpdate != null)
		{
			LevelManager.persistentFlagUpdate(flagKey, flagValue);
		}
	}

	public void SetPersistentFlag(string flagKey, bool flagValue)
	{
		SetPersistentFlag(flagKey, flagValue ? 1 : 0);
	}

	/// <summary>
	/// Unknown keys return 0, the same as for level flags.
	/// </summary>
	public int GetPersistentFlag(string flagKey)
	{
		if (persistentFlags.ContainsKey(flagKey))
		{
			return persistentFlags[flagKey];
		}
		return 0;
	}

	public bool GetPersistentFlagAsBool(string flagKey)
	{
		if (persistentFlags.ContainsKey(flagKey))
		{
			return persistentFlags[flagKey] != 0;
		}
		return false;
	}

	/// <summary>
	/// Example: with the key holding 5, an increment of -2 stores 3 and raises persistentFlagUpdate
	/// with 3.
	/// </summary>
	public void ModifyPersistentFlag(string flagKey, int increment)
	{
		SetPersistentFlag(flagKey, GetPersistentFlag(flagKey) + increment);
	}

	/// <summary>
	/// LevelStart does not call this; the persistent flags are emptied only by calling it directly
	/// or by LoadMePersistent replacing them.
	/// </summary>
	public void ClearPersistentFlags()
	{
		persistentFlags.Clear();
	}

	[ContextMenu("Print Persistent Flags")]
	public void PrintPersistentFlags()
	{
		string text = "Flag Count - " + persistentFlags.Count + "\n";
		foreach (string key in persistentFlags.Keys)
		{
			text += key + " : " + persistentFlags[key] + "\n";
		}
		Debug.Log(text, this);
	}

	/// <summary>
	/// The order matters. The marker is set and the score sheet and journal are reset before
	/// levelStartEvent fires, and the level flags are cleared after it, so any level flag set by a
	/// start listener is removed.
	/// </summary>
	[ContextMenu("Start Level")]
	public void LevelStart()
	{
		if (debug)
		{
			Debug.Log("LevelManager.LevelStart()");
		}
		zeroCheckpointsInLevel = true;
		Singleton<ScoreSheetManager>.instance.StartLevel();
		Singleton<JournalManager>.instance.ResetJournalEntries();
		if (LevelManager.levelStartEvent != null)
		{
			LevelManager.levelStartEvent();
		}
		ClearLevelFlags();
	}

	/// <summary>
	/// The level is marked complete and the score screen is shown before levelCompleteEvent fires.
	/// Persistent data is saved before the achievement checks run. All three act checks run on
	/// every completion, and each acts only when the active scene's name matches one of its cases.
	/// </summary>
	[ContextMenu("Complete Level")]
	public void LevelComplete()
	{
		if (debug)
		{
			Debug.Log("LevelManager.LevelComplete()");
		}
		if (Singleton<WorldspaceIconManager>.instance_Initialised)
		{
			Singleton<WorldspaceIconManager>.instance.DisableHighlights();
		}
		if (Singleton<NotebookManager>.instance_Initialised)
		{
			Singleton<NotebookManager>.instance.ClearPopups();
		}
		Singleton<LevelSaveManager>.instance.CompleteCurrentLevel();
		Singleton<ScoreSheetManager>.instance.ShowScoreScreen();
		if (LevelManager.levelCompleteEvent != null)
		{
			LevelManager.levelCompleteEvent();
		}
		Debug.Log("Now Save my Persistent Things!! Pretty please?");
		Singleton<SaveManager>.instance.SavePersistentThings();
		CheckAct1LevelCompletionAchievments();
		CheckAct2LevelCompletionAchievments();
		CheckAct3LevelCompletionAchievments();
	}

	/// <summary>
	/// Completion awards one achievement per named scene, plus a second one when everything was
	/// collected. Whatever the scene, it then awards Closing_Act when all five Act 1 completion
	/// achievements are held, and Master_Scout when all five collection achievements are held.
	/// </summary>
	private void CheckAct1LevelCompletionAchievments()
	{
		// Act 1 counts only documents and jam, and uses >=, so a level with none of either counts
		// as fully collected. Example: 4 of 4 documents and 0 of 0 jam gives true.
		bool collectedEverything = Singleton<ProgressionManager>.instance.numDocumentsCollectedInLevel >= Singleton<ProgressionManager>.instance.numDocumentsInLevel && Singleton<ProgressionManager>.instance.numJamCollectedInLevel >= Singleton<ProgressionManager>.instance.numJamInLevel;
		Scene activeScene = SceneManager.GetActiveScene();
		switch (activeScene.name)
		{
		case "Dev_Level_1_HilltopCamp_Combined":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Glamping, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Exemplary_Performance, status: true);
			}
			break;
		case "Dev_Level_1_Hilltop_TheApproach_2":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Yo_Ho_Ho, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Shadow_King, status: true);
			}
			break;
		case "Dev_Level_2_Liligrove_Underground_Catacombs_Combined":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Some_Shortcut, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Crypt_Klepto, status: true);
			}
			break;
		case "Courtyard_2":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.My_Better_Half, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Gutter_Ghost, status: true);
			}
			break;
		case "Dev_Level_3_LighthouseChase_Combined":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.The_Beaconing, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Olympian, status: true);
			}
			// True only if no checkpoint reset happened since LevelStart.
			if (Singleton<LevelManager>.instance.zeroCheckpointsInLevel)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.First_Place, status: true);
			}
			break;
		}
		// These status reads come from AchievementManager, so completion achievements earned on
		// earlier levels count toward the combined one.
		if (Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Glamping) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Yo_Ho_Ho) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Some_Shortcut) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.My_Better_Half) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.The_Beaconing))
		{
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Closing_Act, status: true);
		}
		if (Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Exemplary_Performance) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Shadow_King) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Crypt_Klepto) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Gutter_Ghost) && Singleton<AchievementManager>.instance.GetAchievementStatus(Achievement.Type.Olympian))
		{
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Master_Scout, status: true);
		}
	}

	/// <summary>
	/// Act 2 uses a stricter test that also requires objectives, scents and bios. Only Pontederia
	/// checks the no-checkpoint marker, and this act has no combined achievement.
	/// </summary>
	private void CheckAct2LevelCompletionAchievments()
	{
		// Every pair is compared with >=, so a category with nothing to find in the level counts
		// as complete.
		bool collectedEverything = Singleton<ProgressionManager>.instance.numDocumentsCollectedInLevel >= Singleton<ProgressionManager>.instance.numDocumentsInLevel && Singleton<ProgressionManager>.instance.numJamCollectedInLevel >= Singleton<ProgressionManager>.instance.numJamInLevel && Singleton<ProgressionManager>.instance.numObjectivesCompletedInLevel >= Singleton<ProgressionManager>.instance.numCompletableObjectivesInLevel && Singleton<ProgressionManager>.instance.numScentsLearnedInLevel >= Singleton<ProgressionManager>.instance.numLearnableScentsInLevel && Singleton<ProgressionManager>.instance.numBiosUnlockedInLevel >= Singleton<ProgressionManager>.instance.numUnlockableBiosInLevel;
		Scene activeScene = SceneManager.GetActiveScene();
		switch (activeScene.name)
		{
		case "Act_2_Prologue":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Pros_and_Cons, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Prologue_Pro, status: true);
			}
			break;
		case "Act_2_OMC":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.A_Rolling_Stone, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Moss_Boss, status: true);
			}
			break;
		case "Act_2_CapnSnow":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Aye_Aye_Captain, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Captain_Obvious, status: true);
			}
			break;
		case "Act_2_SilverSands":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.A_Silver_Lining, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Silver_Spoon, status: true);
			}
			break;
		case "Act_2_Pantry":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Biggest_Pantry_Ever, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Pantry_Pirate, status: true);
			}
			break;
		case "Act_2_Pontederia":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Down_The_Rabbit_Hole, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Ace_in_the_Hole, status: true);
			}
			if (zeroCheckpointsInLevel)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Running_Mouse, status: true);
			}
			break;
		}
	}

	/// <summary>
	/// Uses the same five-part collection test as Act 2. Only OttersDen checks the no-checkpoint
	/// marker, and the final cavern scene awards THE_END.
	/// </summary>
	private void CheckAct3LevelCompletionAchievments()
	{
		bool collectedEverything = Singleton<ProgressionManager>.instance.numDocumentsCollectedInLevel >= Singleton<ProgressionManager>.instance.numDocumentsInLevel && Singleton<ProgressionManager>.instance.numJamCollectedInLevel >= Singleton<ProgressionManager>.instance.numJamInLevel && Singleton<ProgressionManager>.instance.numObjectivesCompletedInLevel >= Singleton<ProgressionManager>.instance.numCompletableObjectivesInLevel && Singleton<ProgressionManager>.instance.numScentsLearnedInLevel >= Singleton<ProgressionManager>.instance.numLearnableScentsInLevel && Singleton<ProgressionManager>.instance.numBiosUnlockedInLevel >= Singleton<ProgressionManager>.instance.numUnlockableBiosInLevel;
		Scene activeScene = SceneManager.GetActiveScene();
		switch (activeScene.name)
		{
		case "Act_3_WinsomeWraith":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Grapes_of_Wraith, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Pirate_Plunder, status: true);
			}
			break;
		case "Act_3_PortmansSlough":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Sticky_Wicket, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Mud_Runner, status: true);
			}
			break;
		case "Act_3_GratingGulley":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Good_Gulley_Gosh, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Aquaduct_Accumulator, status: true);
			}
			break;
		case "Act_3_BolosBetrayal":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Pity_The_Fool, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Camp_Bandit, status: true);
			}
			break;
		case "Act_3_OttersDen":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Deep_Dark_Dash, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Tunnel_Raider, status: true);
			}
			if (zeroCheckpointsInLevel)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Survivor_Mouse, status: true);
			}
			break;
		case "Act_3_CavernHole":
			Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.THE_END, status: true);
			if (collectedEverything)
			{
				Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Hoarder_or_Historian, status: true);
			}
			break;
		}
	}

	/// <summary>
	/// The loop does not stop at the first match. Each association whose scene equals the active
	/// scene calls ScreenFade.LoadLevel, and assetBundleScene keeps the value from the last match.
	/// </summary>
	public void LoadNextScene()
	{
		Debug.Log("Load Next Scene");
		bool foundNextScene = false;
		string activeSceneName = SceneManager.GetActiveScene().name;
		foreach (SceneCompletionAssociation sceneAssociation in sceneAssociations)
		{
			Debug.Log("Check Next Scene: " + activeSceneName + "==" + sceneAssociation.nextScene + " is " + (sceneAssociation.scene == activeSceneName));
			if (sceneAssociation.scene != activeSceneName)
			{
				continue;
			}
			Debug.Log("Loading Scene: " + sceneAssociation.nextScene);
			foundNextScene = true;
			assetBundleScene = sceneAssociation.nextSceneAssetBundle;
			ScreenFade.LoadLevel(sceneAssociation.nextScene);
		}
		// The fallback is used only when nothing matched and fallbackLevel is not empty.
		if (!foundNextScene && fallbackLevel != "")
		{
			Debug.Log("Load Fallback Scene");
			ScreenFade.LoadLevel(fallbackLevel);
		}
	}

	/// <summary>
	/// Writes FlagsCount, then Key_i and Value_i for i from 0 to count-1 in enumeration order, all
	/// as strings; LoadMe reads this same layout. Example: {door:1, keys:3} gives FlagsCount "2",
	/// Key_0 "door", Value_0 "1", Key_1 "keys", Value_1 "3". On an exception it logs and returns
	/// whatever was written before the failure.
	/// </summary>
	public JSONClass SaveMe()
	{
		JSONClass savedData = new JSONClass();
		try
		{
			if (levelFlags != null)
			{
				savedData["FlagsCount"] = levelFlags.Count.ToString();
				int index = 0;
				foreach (KeyValuePair<string, int> levelFlag in levelFlags)
				{
					savedData["Key_" + index] = levelFlag.Key;
					savedData["Value_" + index] = levelFlag.Value.ToString();
					index++;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + base.name + " while saving: " + ex.Message + "</color>", base.gameObject);
		}
		return savedData;
	}

	/// <summary>
	/// Same layout as SaveMe, for the persistent flags; the error message notes the persistent
	/// save.
	/// </summary>
	public JSONClass SaveMePersistent()
	{
		JSONClass savedData = new JSONClass();
		try
		{
			if (persistentFlags != null)
			{
				savedData["FlagsCount"] = persistentFlags.Count.ToString();
				int index = 0;
				foreach (KeyValuePair<string, int> persistentFlag in persistentFlags)
				{
					savedData["Key_" + index] = persistentFlag.Key;
					savedData["Value_" + index] = persistentFlag.Value.ToString();
					index++;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + base.name + " while saving persistent: " + ex.Message + "</color>", base.gameObject);
		}
		return savedData;
	}

	/// <summary>
	/// If the count cannot be read, it logs and treats the count as 0, which leaves an empty
	/// dictionary. The old flags are dropped before reading. Each index loads separately, so an
	/// entry whose read or Add throws, such as a repeated key, is logged and skipped while the rest
	/// still load.
	/// </summary>
	public void LoadMe(JSONNode loadedData)
	{
		int flagCount;
		try
		{
			flagCount = loadedData["FlagsCount"].AsInt;
		}
		catch (Exception ex)
		{
			Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + base.name + ": " + ex.Message + "</color>", base.gameObject);
			flagCount = 0;
		}
		if (levelFlags != null)
		{
			levelFlags.Clear();
		}
		// The count is only a capacity hint; the loop below fills the dictionary.
		levelFlags = new Dictionary<string, int>(flagCount);
		for (int i = 0; i < flagCount; i++)
		{
			try
			{
				string flagKey = loadedData["Key_" + i].Value;
				int flagValue = loadedData["Value_" + i].AsInt;
				levelFlags.Add(flagKey, flagValue);
			}
			catch (Exception ex2)
			{
				Debug.LogError($"<color=red>EXCEPTION ENCOUNTERED: in script {GetType().ToString()} on object {base.name}, levelFlag index {i}: {ex2.Message}</color>", base.gameObject);
			}
		}
	}

	/// <summary>
	/// Unlike LoadMe, a failure here is rethrown as a new Exception, so the caller must handle it.
	/// A bad count leaves the old dictionary in place. A bad entry leaves the new dictionary
	/// holding only the entries read before it.
	/// </summary>
	public void LoadMePersistent(JSONNode loadedData)
	{
		int flagCount;
		try
		{
			flagCount = loadedData["FlagsCount"].AsInt;
		}
		catch (Exception ex)
		{
			throw new Exception("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType().ToString() + " on object " + base.name + " while loading persistent: " + ex.Message + "</color>");
		}
		persistentFlags = new Dictionary<string, int>(flagCount);
		for (int i = 0; i < flagCount; i++)
		{
			try
			{
				string flagKey = loadedData["Key_" + i].Value;
				int flagValue = loadedData["Value_" + i].AsInt;
				persistentFlags.Add(flagKey, flagValue);
			}
			catch (Exception ex2)
			{
				throw new Exception(string.Format("<color=red>EXCEPTION ENCOUNTERED: in script {0} on object {1}, flag index {2} while loading persistent: {3}</color>", GetType().ToString(), base.name, i, ex2.Message));
			}
		}
	}

	/// <summary>
	/// The coroutine runs on this component, so disabling or destroying its GameObject stops the
	/// load partway.
	/// </summary>
	public void LoadLevelAssetBundle(string levelname)
	{
		Debug.Log("LOAD ASSET BUNDLE");
		StartCoroutine(LoadLevelAssetBundleAsync(levelname));
	}

	/// <summary>
	/// The first yield delays the file request by one frame. The bundle file is looked up as
	/// levelname under the StreamingAssets folder.
	/// </summary>
	private IEnumerator LoadLevelAssetBundleAsync(string levelname)
	{
		yield return null;
		AssetBundleCreateRequest asyncBundle = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, levelname));
		// Progress is reported about every 0.3 seconds, after each wait, so a fast load may finish
		// without any progress event. The value passed is the request's progress fraction from 0
		// to 1.
		while (!asyncBundle.isDone)
		{
			yield return new WaitForSeconds(0.3f);
			if (LevelManager.assetBundleLoadingPercent != null)
			{
				LevelManager.assetBundleLoadingPercent(asyncBundle.progress);
			}
		}
		// assetBundle is null if the file failed to load, and levelAssetBundleLoaded is raised in
		// either case.
		loadedBundle = asyncBundle.assetBundle;
		if (LevelManager.levelAssetBundleLoaded != null)
		{
			LevelManager.levelAssetBundleLoaded();
		}
	}
}
