using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartFlowTests : GameTest
    {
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
            Assert.Equal(0f, ScreenFade.FadeColor.a, 3);
        }
    }
}
