using System;
using System.IO;
using UnityEngine;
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
            dataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            EngineLoop.Reset();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(dataDir, true); } catch (IOException) { }
        }
    }
}
