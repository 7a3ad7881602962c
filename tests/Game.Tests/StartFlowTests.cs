using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Walks the start-up scenes with real timings; the title screen reads the legacy Input keys,
    /// not InputFeed.
    /// </summary>
    public class StartFlowTests : GameTest
    {
        // From Splash through the title screen ("press any key", then the save notice) to the main menu.
        static void StartToMainMenu()
        {
            StartGame();
            // Covers the splash, the fade and the title prompt's delay, so the Space press counts.
            EngineLoop.RunSeconds(5.5f);
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(KeyCode.Space, false);
            // Covers the save notice and the load of the main menu.
            EngineLoop.RunSeconds(4.5f);
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// Returns null for objects that are missing or inactive.
        /// </summary>
        static GameObject Find(string name) { return GameObject.Find(name); }

        // J1: the splash loads the Managers scene additively, then ScreenFade fades into the title scene.
        [Fact]
        public void SplashLoadsManagersThenFadesToTheTitle()
        {
            StartGame();
            EngineLoop.RunFrames(10);
            Assert.True(SceneManager.GetSceneByName("Managers").isLoaded);
            Assert.True(Singleton<SaveManager>.instance_Initialised);
            Assert.Equal("Splash", SceneManager.GetActiveScene().name);

            EngineLoop.RunSeconds(3f);
            Assert.Equal(Scenes.Title, SceneManager.GetActiveScene().name);
            Assert.True(Singleton<LevelManager>.instance_Initialised);
            // Alpha 0 means the fade into the title has finished.
            Assert.Equal(0f, ScreenFade.FadeColor.a, 3);
        }

        // J2: the prompt shows after its delay; a key shows the save notice, which stays up before the menu loads.
        [Fact]
        public void TitlePromptThenSaveNoticeThenMainMenu()
        {
            StartGame();
            EngineLoop.RunSeconds(3f);
            var title = Object.FindObjectOfType<TitleScreenManager>();
            Assert.False(title.pressKeyText.enabled);
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.RunFrames(1);
            Input.SetKey(KeyCode.Space, false);
            // A key pressed before the prompt shows is ignored: no save notice.
            Assert.False(title.savePanel.activeSelf);

            EngineLoop.RunSeconds(2.5f);
            Assert.True(title.pressKeyText.enabled);
            Assert.Equal("Press Any Key to continue", title.pressKeyText.text);
            Input.SetKey(KeyCode.Return, true);
            EngineLoop.RunFrames(1);
            Assert.True(title.savePanel.activeSelf);
            // The notice keeps the title up for at least 2.5 s; the menu follows within 2 s more.
            EngineLoop.RunSeconds(2.5f);
            Assert.Equal(Scenes.Title, SceneManager.GetActiveScene().name);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }

        // J3: over a save, New Game asks first; confirmed, it clears the checkpoint, shows the character choice,
        // and choosing Liam starts the level with Liam as the player and Sophia as the refugee.
        [Fact]
        public void NewGameAsLiamClearsTheCheckpointAndPlaysLiam()
        {
            // Any stored checkpoint, even "{}", counts as a save, so New Game asks first.
            PlayerPrefs.SetString(SaveManager.checkpointSaveKey, "{}");
            StartToMainMenu();
            var characterSelect = Object.FindObjectOfType<StartNewSave>().characterSelectPanel;
            Assert.True(UIScreen.Click("New Game"));
            EngineLoop.RunFrames(1);
            // Only the confirmation is up; the character choice waits for Confirm.
            Assert.False(characterSelect.activeSelf);
            Assert.True(UIScreen.Click("Confirm"));
            EngineLoop.RunFrames(1);
            Assert.True(characterSelect.activeSelf);
            Assert.True(UIScreen.Click("Liam"));
            EngineLoop.RunSeconds(2f);

            Assert.False(Singleton<SaveManager>.instance.HasCheckpointData());
            Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().name);
            var manager = Singleton<PlayerManager>.instance;
            Assert.Equal(PlayerManager.Character.Liam, manager.playerCharacter);
            Assert.Equal("Liam", manager.player.name);
            // Passes whether the player-side Sophia is absent or just inactive.
            Assert.False(Find("Sophia") != null && Find("Sophia").activeInHierarchy);
            Assert.True(Find("Sophia Refugee").activeInHierarchy);
        }
    

        // New Game over a save: Cancel keeps the save and the menu; Confirm with "Reset All Progress" ticked
        // also clears the persistent progress before the character choice.
        [Fact]
        public void NewGameConfirmCancelKeepsTheSaveAndResetClearsProgress()
        {
            PlayerPrefs.SetString(SaveManager.checkpointSaveKey, "{}");
            StartToMainMenu();
            Singleton<LevelManager>.instance.SetPersistentFlag("MetTheOwl", 1);
            var characterSelect = Object.FindObjectOfType<StartNewSave>().characterSelectPanel;
            UIScreen.Click("New Game");
            EngineLoop.RunFrames(1);
            Assert.True(UIScreen.Click("Cancel"));
            EngineLoop.RunFrames(1);
            Assert.False(characterSelect.activeSelf);
            Assert.True(Singleton<SaveManager>.instance.HasCheckpointData());

            UIScreen.Click("New Game");
            EngineLoop.RunFrames(1);
            Assert.True(UIScreen.Click("Reset All Progress"));
            Assert.True(UIScreen.Click("Confirm"));
            EngineLoop.RunFrames(1);
            Assert.True(characterSelect.activeSelf);
            Assert.Equal(0, Singleton<LevelManager>.instance.GetPersistentFlag("MetTheOwl"));
        }

        // J4: with no save Continue stays disabled; after the level's checkpoint trigger saved and a new run of the program,
        // Continue is enabled and brings back the saved scene, character and position.
        [Fact]
        public void ContinueIsEnabledOnlyOverACheckpointAndLoadsIt()
        {
            StartToMainMenu();
            Assert.False(Find("Continue").GetComponent<Button>().interactable);
            Assert.False(UIScreen.Click("Continue"));
            // No save, so New Game goes straight to the character choice without asking.
            UIScreen.Click("New Game");
            EngineLoop.RunFrames(1);
            UIScreen.Click("Liam");
            EngineLoop.RunSeconds(2f);
            // Moved into the level's checkpoint trigger; the second that follows lets it save.
            Singleton<PlayerManager>.instance.player.transform.position = new Vector3(1f, 0.05f, 3f);
            EngineLoop.RunSeconds(1f);
            Assert.True(Singleton<SaveManager>.instance.HasCheckpointDataForScene(Scenes.Level));

            EngineLoop.Reset();
            StartToMainMenu();
            Assert.True(Find("Continue").GetComponent<Button>().interactable);
            Assert.True(UIScreen.Click("Continue"));
            EngineLoop.RunSeconds(3f);
            Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().name);
            var player = Singleton<PlayerManager>.instance.player;
            Assert.Equal("Liam", player.name);
            // Position compared to 2 decimal places.
            Assert.Equal(1f, player.transform.position.x, 2);
            Assert.Equal(3f, player.transform.position.z, 2);
        }

        // J5: a scene loads the loading screen after its delay (fade out and in); the loading screen loads the level
        // asynchronously, holds it until its own fade is out, and the level's start announces the level start.
        [Fact]
        public void DelayedLoadThroughTheLoadingScreenStartsTheLevel()
        {
            LoadManagers();
            // Builds the loading scene in code when it is loaded by name.
            SceneManager.Register("LoadingScene", () =>
            {
                var screen = new GameObject("Loading Screen").AddComponent<LoadSceneAsyncLoadingScreen>();
                screen.loadingSlider = new GameObject("Loading Bar").AddComponent<Slider>();
                // The bundle is not present, so the button removes itself once the scene loads.
                new GameObject("DLC Button").AddComponent<CheckForAssetBundlePresence>().assetBundle = "MissingBundle";
            });
            // The loading screen loads whatever SceneToLoad names.
            Singleton<LevelManager>.instance.SceneToLoad = Scenes.Level;
            var delayed = new GameObject("Intro").AddComponent<LoadSceneAfterDelay>();
            delayed.delay = 1f;
            delayed.levelName = "LoadingScene";
            int starts = 0;
            LevelManager.LevelStartEvent onStart = () => starts++;
            LevelManager.levelStartEvent += onStart;
            try
            {
                // Past the 1 s delay the fade out has begun, but the scene switches only once it
                // ends.
                EngineLoop.RunSeconds(1.2f);
                Assert.True(ScreenFade.FadeColor.a > 0f);
                Assert.NotEqual("LoadingScene", SceneManager.GetActiveScene().name);
                EngineLoop.RunSeconds(0.5f);
                Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
                Assert.Null(GameObject.Find("DLC Button"));
                EngineLoop.RunSeconds(1f);
                Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);
                // The level has loaded but is held until the loading screen's fade is out.
                Assert.True(Object.FindObjectOfType<LoadSceneAsyncLoadingScreen>().p_endFade);
                EngineLoop.RunSeconds(2f);
                Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().name);
                // Exactly one level start, so neither the loading screen nor the level announces
                // twice.
                Assert.Equal(1, starts);
            }
            finally { LevelManager.levelStartEvent -= onStart; }
        }

        /// <summary>
        /// A 2 x 2 x 2 trigger box centred on the position, named after its component.
        /// </summary>
        static T Area<T>(Vector3 position) where T : Component
        {
            var box = new GameObject(typeof(T).Name).AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 2f, 2f);
            box.transform.position = position;
            return box.gameObject.AddComponent<T>();
        }

        // J48: a freezing area kills the player after its time and the checkpoint brings the player back;
        // the level's end trigger completes the level, and the next scene follows.
        [Fact]
        public void FreezingRespawnsAtTheCheckpointAndTheEndCompletesTheLevel()
        {
            LevelScout();
            // The checkpoint is taken at the start, x 0, where the respawn puts the player back.
            Singleton<SaveManager>.instance.CreateCheckpoint();
            EngineLoop.RunSeconds(1f);
            var player = Singleton<PlayerManager>.instance.player;
            // The box covers x 5 to 7; the player is moved straight into it.
            Area<PlayerDeathArea>(new Vector3(6f, 0.5f, 0f)).myType = DeathManager.PlayerDeathCause.Freezing;
            player.transform.position = new Vector3(6f, 0.05f, 0f);
            EngineLoop.RunSeconds(2f);
            var deathCamera = Singleton<DeathManager>.instance.deathCamera.gameObject;
            Assert.True(deathCamera.activeSelf);
            // Dead but not yet moved: the death camera shows while the player stays where it
            // froze.
            Assert.Equal(6f, player.transform.position.x, 2);
            EngineLoop.RunSeconds(2.5f);
            Assert.Equal(0f, player.transform.position.x, 2);
            Assert.False(deathCamera.activeSelf);

            EngineLoop.RunSeconds(1f);
            Area<LevelCompleteTrigger>(new Vector3(0f, 0.5f, 8f));
            player.transform.position = new Vector3(0f, 0.05f, 8f);
            EngineLoop.RunFrames(2);
            Assert.True(Singleton<LevelSaveManager>.instance.GetLevelBySceneName(Scenes.Level).completed);
            new GameObject("To The Next Level").AddComponent<LoadNextSceneFromLevelManager>().Activate();
            EngineLoop.RunSeconds(2f);
            // The level's next scene is the main menu.
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        }
    }
}
