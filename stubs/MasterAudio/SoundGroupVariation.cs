// Stand-in for Master Audio's SoundGroupVariation and PlaySoundResult: one playing sound of a group, and what a play call returns.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class SoundGroupVariation
    {
        internal readonly MasterAudio m_Owner;
        internal readonly string m_Group;
        internal readonly Transform m_Source;
        internal readonly bool m_Follow;
        internal readonly float m_Volume;
        internal Vector3 m_Position;
        internal float m_Elapsed;
        internal bool m_Paused;
        bool m_Playing = true;

        public event Action SoundFinished;

        internal SoundGroupVariation(MasterAudio owner, string group, Transform source, bool follow, Vector3 position, float volume)
        {
            m_Owner = owner;
            m_Group = group;
            m_Source = source;
            m_Follow = follow;
            m_Position = position;
            m_Volume = volume;
        }

        // A paused sound is still under way: it plays until stopped or its length has run.
        public bool IsPlaying { get { return m_Playing; } }

        public void Stop(bool withoutFinishedEvent, bool skipLinkedGroups)
        {
            Finish(!withoutFinishedEvent);
        }

        internal void Finish(bool raiseFinished)
        {
            if (!m_Playing) return;
            m_Playing = false;
            m_Paused = false;
            m_Owner.m_Playing.Remove(this);
            if (raiseFinished) SoundFinished?.Invoke();
        }
    }

    public class PlaySoundResult
    {
        internal PlaySoundResult(SoundGroupVariation variation) { ActingVariation = variation; }

        public SoundGroupVariation ActingVariation { get; private set; }
    }
}
