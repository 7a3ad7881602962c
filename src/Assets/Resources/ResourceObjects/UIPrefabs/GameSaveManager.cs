/*
 * Remembers in PlayerPrefs the name of the last loaded scene whose name starts with Level or
 * cutscene, and reads it back on start, using an empty string when nothing is stored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSaveManager : Singleton<GameSaveManager>
{
    public string lastInGameScene;

    void Start()
    {
        if (PlayerPrefs.HasKey("lastInGameScene"))
        {
            lastInGameScene = PlayerPrefs.GetString("lastInGameScene");
        }
        else
        {
            lastInGameScene = "";
        }
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneLoaded;
    }

    private void OnDisable()
    {
        // Unsubscribing here keeps the handler from running while the object is disabled.
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    void SceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, LoadSceneMode modeLoaded)
    {
        if (loadedScene.name.StartsWith("Level") || loadedScene.name.StartsWith("cutscene"))
        {
            lastInGameScene = loadedScene.name;
            PlayerPrefs.SetString("lastInGameScene", loadedScene.name);
        }
    }
}
