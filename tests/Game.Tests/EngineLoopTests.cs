using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineLoopTests : GameTest
    {
        [Fact]
        public void Placeholder() { EngineLoop.RunFrames(1); Assert.Equal(1, Time.frameCount); }
    }
}
