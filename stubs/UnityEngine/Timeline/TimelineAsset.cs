// Stand-in for Unity Timeline's assets: TimelineAsset, TrackAsset (AnimationTrack, PlayableTrack), TimelineClip and AudioPlayableAsset; their content is serialized fields.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Serializable]
    public class TimelineClip
    {
        [SerializeField] internal double m_Start;
        [SerializeField] internal double m_Duration;
        [SerializeField] internal Object m_Asset;

        internal double end { get { return m_Start + m_Duration; } }
    }

    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] internal List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public int outputTrackCount { get { return m_Tracks.Count; } }
        public TrackAsset GetOutputTrack(int index) { return index >= 0 && index < m_Tracks.Count ? m_Tracks[index] : null; }

        // The end of the last clip.
        public override double duration
        {
            get
            {
                double d = 0;
                foreach (var track in m_Tracks)
                    if (track != null)
                        foreach (var clip in track.m_Clips)
                            if (clip != null) d = Math.Max(d, clip.end);
                return d;
            }
        }

        /// <summary>
        /// The playable made here has no behaviour and no tracks are built under it, unlike Unity's
        /// TimelineAsset, which builds its track graph here.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Create(graph, null); }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] internal List<TimelineClip> m_Clips = new List<TimelineClip>();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) { return Playable.Create(graph, null); }
    }

    public class AnimationTrack : TrackAsset
    {
        [SerializeField] Vector3 m_Position = Vector3.zero;
        [SerializeField] Vector3 m_EulerAngles = Vector3.zero;

        public Vector3 position { get { return m_Position; } set { m_Position = value; } }
        public Vector3 eulerAngles { get { return m_EulerAngles; } set { m_EulerAngles = value; } }
        public Quaternion rotation { get { return Quaternion.Euler(m_EulerAngles); } set { m_EulerAngles = value.eulerAngles; } }
    }

    // The track that holds the game's own PlayableAsset clips.
    public class PlayableTrack : TrackAsset
    {
    }

    public class AudioPlayableAsset : PlayableAsset
    {
        [SerializeField] AudioClip m_Clip;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        /// <summary>
        /// Plays no sound in this stub: the playable has no behaviour and the clip is not used,
        /// unlike Unity's AudioPlayableAsset, which creates an audio clip playable.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) { return Playable.Create(graph, null); }
    }
}
