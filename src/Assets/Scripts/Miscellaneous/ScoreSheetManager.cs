/*
 * Tracks the time spent in the current scene and keeps a list of per-scene time records. Update
 * adds frame time only while advanceLevelTime is set. StartLevel, ContinueLevel and
 * UnpauseLevelTimer set it; PauseLevelTimer, ShowScoreScreen and every reset clear it. A scene
 * change also zeroes the time. ShowScoreScreen stores a new best time in PlayerPrefs and may send
 * an analytics event. SaveMe and LoadMe move the time and records to and from JSON.
 */
using CMSimpleJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;


public class ScoreSheetManager : Singleton<ScoreSheetManager>
{
    public bool logDebug;

    [Header("Panel Control")]
    public Panel myPanel;

    [Header("Level To Time Records")]
    public List<LevelTimeRecord> levelTimeRecords;

    [Header("Level Background")]
    public Image backgroundImage;

    [Header("Level Time")]
    public Text timeLabel;

    [Header("Best Time")]
    public Text bestTimeLabel;

    [Header("Par Time")]
    public Text parTimeLabel;

    [Header("Lore Collected")]
    public Text loreCollectedLabel;

    [Header("Geocaches Found")]
    public Text geoCachesFoundLabel;

    [Header("Jams Collected")]
    public Text jamCollectedLabel;


    /// <summary>
    /// The JSON keys below take an index suffix for each record; for example, the first record's
    /// scene name is stored under "sceneName_0".
    /// </summary>
    private const string LEVEL_TIME_KEY = "levelTime";
    private const string LEVEL_TIME_RECORDS_COUNT_KEY = "levelTimeRecordsCount";
    private const string SCENE_NAME_KEY = "sceneName_";
    private const string BEST_TIME_KEY = "bestTime_";
    /// <summary>
    /// PlayerPrefs key prefix for a scene's best time; the active scene name is appended.
    /// </summary>
    private const string BEST_TIME_PREFERENCE_KEY = "BestTime_";

    private bool advanceLevelTime = false;
    private float levelTime = 0.0f;

    /// <summary>
    /// Cached index into levelTimeRecords for the scene last looked up.
    /// UpdateCurrentLevelTimeRecordIDX checks it before searching the list.
    /// </summary>
    private int currentLevelTimeRecordIDX;

    public delegate void ScoreScreenClosed();
    public static event ScoreScreenClosed scoreScreenClosed;

    /// <summary>
    /// A private constructor stops code outside this class from creating it with new.
    /// </summary>
    private ScoreSheetManager()
    {
    }


    private void OnEnable()
    {
        // A list is created here when none is assigned, so later code can add records without a
        // null check.
        if (levelTimeRecords == null)
        {
            levelTimeRecords = new List<LevelTimeRecord>();
        }

        ResetTrackedScores();
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
    }

    private void SceneManager_activeSceneChanged(Scene current, Scene next)
    {
        ResetTrackedScores();

        // After the reset, a continued game restarts the timer at once. A fresh game waits for
        // StartLevel.
        if (Singleton<SaveManager>.instance.continueGame)
        {
            ContinueLevel();
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        if (backgroundImage != null)
        {
            // The sprite is looked up by character name under Resources. If it is missing, the
            // image is cleared and made transparent rather than showing a stale background.
            Sprite backgroundSprite = Resources.Load("PlayerCharacterSpecificAssets/TotalsScreen/TotalsBackground_" + character.ToString(), typeof(Sprite)) as Sprite;
            if (backgroundSprite != null)
            {
                backgroundImage.sprite = backgroundSprite;
                backgroundImage.color = Color.white;
            }
            else
            {
                backgroundImage.sprite = null;
                backgroundImage.color = Color.clear;
            }
        }
    }

    private void Update()
    {
        if (advanceLevelTime)
        {
            levelTime += Time.deltaTime;
        }
    }



    public void StartLevel()
    {
        advanceLevelTime = true;
    }

    /// <summary>
    /// This has the same effect as StartLevel: the timer resumes from its current value, which
    /// LoadMe may have restored.
    /// </summary>
    public void ContinueLevel()
    {
        advanceLevelTime = true;
    }

    [ContextMenu("Show Score Sheet")]
    public void ShowScoreScreen()
    {
        // Stopping the timer first keeps the time that is compared and reported fixed.
        advanceLevelTime = false;

        UpdateCurrentLevelTimeRecordIDX(SceneManager.GetActiveScene().name);

        string key = BEST_TIME_PREFERENCE_KEY + SceneManager.GetActiveScene().name;

        float levelBestTime = PlayerPrefs.GetFloat(key, -1.0f);
        // A stored value of -1 means no record exists yet, and a lower time is better. For
        // example, with 120 stored and a run of 95, 95 is written; a run of 130 leaves 120.
        if (levelBestTime < 0.0f || levelTime < levelBestTime)
        {
            levelBestTime = levelTime;

            PlayerPrefs.SetFloat(key, levelTime);
        }

        // The completion event is sent only for the non-heatmap analytics type.
        if (Singleton<AnalyticsManager>.instance.currentAnalyticsType == AnalyticsManager.AnalyticsType.NonHeatmaps)
        {
            string name = "level_complete";
            var parameters = new Dictionary<string, object>();
            parameters.Add("level_name", SceneManager.GetActiveScene().name);
            parameters.Add("level_time", levelTime);
            AnalyticsEvent.Custom(name, parameters);
        }
    }

    public void LoadLastCheckpoint()
    {
        if (myPanel != null)
        {
            myPanel.Hide();
        }

        // The checkpoint path unpauses right away, whereas closing the screen waits for the next
        // fade event.
        Singleton<CursorManager>.instance.HideCursor(this);

        Singleton<PauseManager>.instance.UnblockPause(this);
        Singleton<PauseManager>.instance.Unpause();

        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);

        Singleton<SaveManager>.instance.LoadLastCheckpoint();
    }

    public void CloseScoreScreen()
    {
        if (myPanel != null)
        {
            myPanel.Hide();
        }

        Singleton<CursorManager>.instance.HideCursor(this);

        Singleton<PauseManager>.instance.UnblockPause(this);

        Singleton<ControlManager>.instance.EnableAllPlayerControls(this);

        // This handler is one-shot: on the next fade status it unpauses and removes itself.
        ScreenFade.fadeEvent += ScreenFade_fadeEvent;
        if (scoreScreenClosed != null)
        {
            scoreScreenClosed();
        }
    }

    private void ScreenFade_fadeEvent(ScreenFade.FadeStatus status)
    {
        Singleton<PauseManager>.instance.Unpause();

        ScreenFade.fadeEvent -= ScreenFade_fadeEvent;
    }

    private void ResetTrackedScores()
    {
        advanceLevelTime = false;
        levelTime = 0.0f;
    }

    [ContextMenu("Reset Current Level Best Time")]
    public void ResetCurrentLevelBestTime()
    {
        string key = BEST_TIME_PREFERENCE_KEY + SceneManager.GetActiveScene().name;

        if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }
    }

    public void PauseLevelTimer()
    {
        if (logDebug) { Debug.Log("ScoreSheetManager.PauseLevelTimer()"); }

        advanceLevelTime = false;
    }

    public void UnpauseLevelTimer()
    {
        if (logDebug) { Debug.Log("ScoreSheetManager.UnpauseLevelTimer()"); }

        advanceLevelTime = true;
    }


    //Saving and Loading
    public JSONClass SaveMe()
    {
        // Numbers are written as strings. If an exception occurs, the keys written so far are
        // still returned.
        JSONClass myData = new JSONClass();

        try
        {
            myData[LEVEL_TIME_KEY] = levelTime.ToString();

            if (levelTimeRecords != null)
            {
                myData[LEVEL_TIME_RECORDS_COUNT_KEY] = levelTimeRecords.Count.ToString();
                for (int i = 0; i < levelTimeRecords.Count; ++i)
                {
                    myData[SCENE_NAME_KEY + i] = levelTimeRecords[i].sceneName;
                    myData[BEST_TIME_KEY + i] = levelTimeRecords[i].bestTime.ToString();
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: " +
                "in script " + GetType().ToString() +
                " on object " + name +
                " while saving: " + e.Message +
                "</color>", gameObject);
        }

        return myData;
    }

    public void LoadMe(JSONNode loadedData)
    {
        try
        {
            // The level time is restored only when continuing, so a fresh game keeps the zero set
            // by the reset.
            if (Singleton<SaveManager>.instance.continueGame && loadedData[LEVEL_TIME_KEY] != null)
            {
                levelTime = loadedData[LEVEL_TIME_KEY].AsFloat;
            }

            if (loadedData[LEVEL_TIME_RECORDS_COUNT_KEY] != null)
            {
                int levelTimeRecordsCount = loadedData[LEVEL_TIME_RECORDS_COUNT_KEY].AsInt;
                for (int i = 0; i < levelTimeRecordsCount; ++i)
                {
                    string sceneName = loadedData[SCENE_NAME_KEY + i];
                    // This makes sure a record exists for each loaded scene before it is indexed.
                    // The larger of the current and loaded best times is kept; a newly added
                    // record starts at 0, so the loaded value wins when it is positive.
                    UpdateCurrentLevelTimeRecordIDX(sceneName);

                    levelTimeRecords[currentLevelTimeRecordIDX].bestTime = Mathf.Max(levelTimeRecords[currentLevelTimeRecordIDX].bestTime, loadedData[BEST_TIME_KEY + i].AsFloat);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: " +
                "in script " + GetType().ToString() +
                " on object " + name +
                " while loading: " + e.Message +
                "</color>", gameObject);

            // On failure, the level time goes back to zero, while records merged before the
            // exception stay.
            levelTime = 0.0f;
        }
    }

    /// <summary>
    /// Reuses the cached index when it is in range and names the same scene. Otherwise it searches
    /// the list, and if no record matches it appends one with a par of 600 and a best of 0 and
    /// points the index at it.
    /// </summary>
    private void UpdateCurrentLevelTimeRecordIDX(string sceneName)
    {
        if (currentLevelTimeRecordIDX < 0 || levelTimeRecords.Count <= currentLevelTimeRecordIDX || levelTimeRecords[currentLevelTimeRecordIDX].sceneName != sceneName)
        {
            currentLevelTimeRecordIDX = -1;

            if (levelTimeRecords != null)
            {
                for (int i = 0; i < levelTimeRecords.Count; ++i)
                {
                    if (sceneName == levelTimeRecords[i].sceneName)
                    {
                        currentLevelTimeRecordIDX = i;
                        break;
                    }
                }

                if (currentLevelTimeRecordIDX < 0)
                {
                    currentLevelTimeRecordIDX = levelTimeRecords.Count;

                    LevelTimeRecord newLevelTimeRecord = new LevelTimeRecord();
                    newLevelTimeRecord.sceneName = sceneName;
                    newLevelTimeRecord.parTime = 600.0f;
                    newLevelTimeRecord.bestTime = 0.0f;
                    levelTimeRecords.Add(newLevelTimeRecord);
                }
            }
        }
    }

    /// <summary>
    /// Formats seconds as hours, minutes and seconds. For example, 3725.4 gives 1 hour, 62 % 60 = 2
    /// minutes and 5.4 seconds, which is written as "01:02:05".
    /// </summary>
    private string ConvertToTimeString(float time)
    {
        int hours = (int)time / 3600;
        int minutes = ((int)time / 60) % 60;
        float seconds = time % 60;

        return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
    }
}
