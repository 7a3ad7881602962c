// Stand-in for Unity's UnityEngine.Time: a clock advanced by EngineLoop's frame step and scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_UnscaledTime, s_LevelLoadTime, s_FixedTime;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float time { get { return inFixedStep ? s_FixedTime : s_Time; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        // The stand-in's player runs faster than real time, so "real" time is the unscaled frame clock.
        public static float realtimeSinceStartup { get { return s_UnscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            s_UnscaledDeltaTime = frame;
            s_UnscaledTime += frame;
            s_DeltaTime = frame * timeScale;
            s_Time += s_DeltaTime;
            // Here fixedTime just equals time after each frame, unlike Unity, where it moves in
            // whole fixedDeltaTime steps; deltaTime is also never capped by a maximum here.
            s_FixedTime = s_Time;
        }
        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
        internal static void ResetClock()
        {
            s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_LevelLoadTime = s_FixedTime = 0f;
            frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixedStep = false;
        }
    }
}
