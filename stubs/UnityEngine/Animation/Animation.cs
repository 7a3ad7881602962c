// Stand-in for Unity's legacy UnityEngine.Animation component: named clips, the one playing (until its length has passed) and a queue; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        List<KeyValuePair<string, AnimationClip>> m_Clips = new List<KeyValuePair<string, AnimationClip>>();
        List<AnimationClip> m_Queue = new List<AnimationClip>();
        AnimationClip m_Playing;
        float m_Time;

        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return m_Playing != null; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.RemoveAll(c => c.Key == newName);
            m_Clips.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
        }
        public AnimationClip GetClip(string name)
        {
            foreach (var c in m_Clips) if (c.Key == name) return c.Value;
            return null;
        }
        public int GetClipCount() { return m_Clips.Count; }

        public bool Play()
        {
            if (clip == null) return false;
            Begin(clip);
            return true;
        }
        public bool Play(string animation)
        {
            var found = GetClip(animation);
            if (found == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            Begin(found);
            return true;
        }
        public void PlayQueued(string animation)
        {
            var found = GetClip(animation);
            if (found == null) return;
            if (m_Playing == null) Begin(found); else m_Queue.Add(found);
        }
        public void Stop() { m_Playing = null; m_Queue.Clear(); }

        void Begin(AnimationClip c) { m_Playing = c; m_Time = 0f; m_Queue.Clear(); }

        /// <summary>
        /// Every clip ends after one length here, whatever its wrap mode, while in Unity a looping
        /// clip keeps playing and isPlaying stays true.
        /// </summary>
        void Update()
        {
            if (m_Playing == null) return;
            m_Time += Time.deltaTime;
            if (m_Time < m_Playing.length) return;
            m_Time -= m_Playing.length;
            m_Playing = null;
            if (m_Queue.Count > 0) { m_Playing = m_Queue[0]; m_Queue.RemoveAt(0); }
        }
    }
}
