using System;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Each test starts a fresh player: no objects, no scenes, the clock at zero and PlayerPrefs in a new folder.
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataDir;

        protected GameTest()
        {
            // A fresh folder per test, named from a new GUID ("N" gives 32 hex digits with no
            // dashes), so PlayerPrefs written by one test are never read by the next.
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            // This variable is process-wide, which is one reason the assembly attribute above runs
            // the tests one at a time.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            EngineLoop.Reset();
        }

        // The program's start: the host's scenes, then Splash, as Player/ does.
        protected static void StartGame()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.First);
            EngineLoop.RunFrames(1);
        }

        // The Managers scene alone (every manager singleton), for a job that runs inside a level.
        protected static void LoadManagers()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene("Managers", LoadSceneMode.Additive);
            EngineLoop.RunFrames(2);
        }

        // The program's level with the managers, the chosen scout as the player (the other one follows as a refugee), no key held.
        protected static PlayerMovement_Scout LevelScout(PlayerManager.Character character = PlayerManager.Character.Sophia)
        {
            InputFeed.Reset();
            LoadManagers();
            // Set before the level loads, since the level is where the chosen scout is put in as
            // the player.
            Singleton<PlayerManager>.instance.playerCharacter = character;
            SceneManager.LoadScene(Scenes.Level);
            EngineLoop.RunFrames(5);
            return (PlayerMovement_Scout)Singleton<PlayerManager>.instance.playerMovement;
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            // An IOException here is swallowed so a folder that can't be removed yet does not fail
            // a test that already passed.
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
