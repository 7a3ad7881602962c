// Stand-in for Unity's UnityEngine.InputSystem.InputSystem haptics calls and Gamepad: the pad's motor speeds are kept (and read by InputFeed), nothing shakes.
namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        internal static bool s_HapticsPaused;

        public static void PauseHaptics() { s_HapticsPaused = true; }
        public static void ResumeHaptics() { s_HapticsPaused = false; }
        public static void ResetHaptics()
        {
            s_HapticsPaused = false;
            Gamepad.current?.SetMotorSpeeds(0f, 0f);
        }
    }

    public class Gamepad
    {
        internal float m_LowFrequency, m_HighFrequency;

        internal Gamepad() { }

        // The last gamepad connected or used (null until InputFeed connects one).
        public static Gamepad current { get; internal set; }

        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            m_LowFrequency = lowFrequency;
            m_HighFrequency = highFrequency;
        }
    }
}
