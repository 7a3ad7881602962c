// Stand-in for Unity's UnityEngine.Audio mixer assets (AudioMixer, AudioMixerSnapshot): exposed parameters keep the values set; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal readonly List<AudioMixerSnapshot> m_Snapshots = new List<AudioMixerSnapshot>();

        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
        public AudioMixerSnapshot FindSnapshot(string name) { return m_Snapshots.Find(s => s.name == name); }
    }

    public class AudioMixerSnapshot : Object
    {
        // For the host's scene builders and the tests: a named snapshot of the mixer (Unity keeps them in the mixer asset).
        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            this.name = name;
            mixer.m_Snapshots.Add(this);
        }
    }
}
