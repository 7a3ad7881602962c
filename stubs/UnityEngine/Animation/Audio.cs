// Stand-in for Unity's audio components (AudioSource, AudioClip, AudioSettings): what plays, for how long and how loud is kept; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioDataLoadState { Loaded = 2 }
    public enum AudioSpeakerMode { Stereo = 2, Mode5point1 = 5 }

    public class AudioClip : Object
    {
        float m_Length;

        // Unity's way to make a clip in code; the host's scene builders and the tests use it too.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        public float length { get { return m_Length; } }
        // The clip's data is always in memory here.
        public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
    }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        float m_Time;
        bool m_Playing, m_Paused;
        List<float> m_OneShotsLeft = new List<float>();
        internal bool m_PlayOnAwake = true;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get; set; }
        public bool isPlaying { get { return (m_Playing && !m_Paused) || m_OneShotsLeft.Count > 0; } }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_Playing = clip != null;
            m_Paused = false;
            m_Time = 0f;
        }
        public void Stop() { m_Playing = m_Paused = false; m_Time = 0f; m_OneShotsLeft.Clear(); }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_OneShotsLeft.Add(clip.length);
        }

        void OnEnable() { if (m_PlayOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        // Sound runs on the real clock, whatever the time scale.
        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = m_OneShotsLeft.Count - 1; i >= 0; i--)
                if ((m_OneShotsLeft[i] -= dt) <= 0f) m_OneShotsLeft.RemoveAt(i);
            if (!m_Playing || m_Paused) return;
            m_Time += dt;
            if (m_Time < clip.length) return;
            if (loop && clip.length > 0f) m_Time %= clip.length;
            else { m_Playing = false; m_Time = 0f; }
        }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
    }

    public static class AudioSettings
    {
        static AudioConfiguration s_Config = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo };

        public static AudioConfiguration GetConfiguration() { return s_Config; }
        public static bool Reset(AudioConfiguration config) { s_Config = config; return true; }
    }
}
