// Stand-in for Dark Tonic's Master Audio (DarkTonic.MasterAudio.MasterAudio): nothing is heard; it keeps which sound groups play, where, and until when.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        // The stand-in has no clips to measure: every sound played lasts this long (seconds of real time).
        internal const float SoundLength = 1f;

        // Lets files that import the namespace write [MasterAudio.SoundGroup].
        public class SoundGroupAttribute : global::DarkTonic.MasterAudio.SoundGroupAttribute { }

        static MasterAudio s_Instance;
        static bool s_WarnedMissing;

        public AudioMixer currentAudioMixer;
        public AudioMixerSnapshot currentAudioMixerSnapshot;
        public AudioMixerSnapshot previousAudioMixerSnapshot;

        internal readonly List<SoundGroupVariation> m_Playing = new List<SoundGroupVariation>();
        internal bool m_MixerPaused;
        bool m_Ready;

        public static MasterAudio Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = FindObjectOfType<MasterAudio>();
                return s_Instance;
            }
        }

        public static bool SoundsReady { get { var ma = Instance; return ma != null && ma.m_Ready; } }

        void Awake()
        {
            if (s_Instance == null) s_Instance = this;
            m_Ready = true;
        }

        // Sounds run on real time (audio ignores Time.timeScale); a mixer or group pause holds their clock.
        void Update()
        {
            if (m_MixerPaused) return;
            foreach (var v in m_Playing.ToArray())
            {
                if (v.m_Paused) continue;
                if (v.m_Follow && v.m_Source != null) v.m_Position = v.m_Source.position;
                v.m_Elapsed += Time.unscaledDeltaTime;
                if (v.m_Elapsed >= SoundLength - 1e-5f) v.Finish(true);
            }
        }

        public void ChangeCurrentSnapshot(AudioMixerSnapshot snapshot, float transitionTime)
        {
            if (currentAudioMixerSnapshot == snapshot) return;
            previousAudioMixerSnapshot = currentAudioMixerSnapshot;
            currentAudioMixerSnapshot = snapshot;
        }

        static MasterAudio Ready()
        {
            var ma = Instance;
            if (ma == null && !s_WarnedMissing)
            {
                s_WarnedMissing = true;
                Debug.LogWarning("There is no MasterAudio in the scene: sounds are not played.");
            }
            return ma;
        }

        static PlaySoundResult Play(string sType, Transform source, bool follow, Vector3 position, float volume)
        {
            var ma = Ready();
            if (ma == null || string.IsNullOrEmpty(sType) || sType == "[None]") return null;
            var v = new SoundGroupVariation(ma, sType, source, follow, source != null ? source.position : position, volume);
            ma.m_Playing.Add(v);
            return new PlaySoundResult(v);
        }

        public static PlaySoundResult PlaySound(string sType)
        {
            return Play(sType, null, false, Vector3.zero, 1f);
        }

        public static void PlaySoundAndForget(string sType)
        {
            Play(sType, null, false, Vector3.zero, 1f);
        }

        public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans)
        {
            return Play(sType, sourceTrans, false, Vector3.zero, 1f);
        }

        public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f)
        {
            Play(sType, sourceTrans, false, Vector3.zero, volumePercentage);
        }

        public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage)
        {
            Play(sType, null, false, sourcePosition, volumePercentage);
        }

        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f)
        {
            return Play(sType, sourceTrans, true, Vector3.zero, volumePercentage);
        }

        public static bool IsSoundGroupPlaying(string sType)
        {
            var ma = Instance;
            return ma != null && ma.m_Playing.Exists(v => v.m_Group == sType);
        }

        public static void StopAllOfSound(string sType)
        {
            var ma = Instance;
            if (ma == null) return;
            foreach (var v in ma.m_Playing.ToArray()) if (v.m_Group == sType) v.Finish(true);
        }

        public static void StopSoundGroupOfTransform(Transform trans, string sType)
        {
            var ma = Instance;
            if (ma == null) return;
            foreach (var v in ma.m_Playing.ToArray()) if (v.m_Group == sType && v.m_Source == trans) v.Finish(true);
        }

        public static void PauseSoundGroupOfTransform(Transform trans, string sType)
        {
            SetPausedOfTransform(trans, sType, true);
        }

        public static void UnpauseSoundGroupOfTransform(Transform trans, string sType)
        {
            SetPausedOfTransform(trans, sType, false);
        }

        static void SetPausedOfTransform(Transform trans, string sType, bool paused)
        {
            var ma = Instance;
            if (ma == null) return;
            foreach (var v in ma.m_Playing) if (v.m_Group == sType && v.m_Source == trans) v.m_Paused = paused;
        }

        public static void PauseMixer()
        {
            var ma = Instance;
            if (ma != null) ma.m_MixerPaused = true;
        }

        public static void UnpauseMixer()
        {
            var ma = Instance;
            if (ma != null) ma.m_MixerPaused = false;
        }

        public static void StartPlaylist(string playlistName)
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.ChangePlaylist(playlistName, true);
        }

        public static void RestartPlaylist()
        {
            foreach (var pc in FindObjectsOfType<PlaylistController>()) pc.Restart();
        }
    }
}
