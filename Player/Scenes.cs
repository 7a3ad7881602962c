// The build's scenes as the host's builders: each creates the scene's objects, adds the game's components
// and sets their serialized fields, as Unity does when it loads the scene. No game logic lives here.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string First = "Splash";

    public static void RegisterAll()
    {
        SceneManager.Register("Splash", Splash);
        SceneManager.Register("Managers", Managers);
        SceneManager.Register("MainMenu", MainMenu);
    }

    static void Splash()
    {
        new GameObject("Splash");
    }

    static void Managers()
    {
        var root = new GameObject("Managers");
        new GameObject("ScreenFade").AddComponent<ScreenFade>().transform.SetParent(root.transform);
    }

    static void MainMenu()
    {
        new GameObject("MainMenu");
    }
}
