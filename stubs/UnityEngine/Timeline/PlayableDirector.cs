// Stand-in for Unity's UnityEngine.Playables.PlayableDirector: plays a PlayableAsset on a clock and drives the game's PlayableBehaviours clip by clip.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1 }
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }
    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }

    public class PlayableDirector : Behaviour
    {
        sealed class ClipState { public double Start, End; public Object Track; public Playable Playable; public bool Active; }

        [SerializeField] PlayableAsset m_PlayableAsset;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.None;
        [SerializeField] DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField] List<Object> m_BindingKeys = new List<Object>();
        [SerializeField] List<Object> m_BindingValues = new List<Object>();
        double m_Time;
        PlayState m_State = PlayState.Paused;
        PlayableGraphData m_Graph;
        List<ClipState> m_Clips = new List<ClipState>();

        public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set { if (value == m_PlayableAsset) return; if (m_Graph != null) Stop(); m_PlayableAsset = value; }
        }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public DirectorWrapMode extrapolationMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public DirectorUpdateMode timeUpdateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }
        public double time { get { return m_Time; } set { m_Time = value; } }
        public double duration { get { return m_PlayableAsset != null ? m_PlayableAsset.duration : 0; } }
        public PlayState state { get { return m_State; } }
        public PlayableGraph playableGraph { get { return new PlayableGraph { m_Data = m_Graph }; } }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play()
        {
            if (m_PlayableAsset == null || m_State == PlayState.Playing) return;
            if (m_Graph == null) BuildGraph();
            m_State = PlayState.Playing;
            EvaluateClips();
        }

        public void Pause()
        {
            if (m_State != PlayState.Playing) return;
            m_State = PlayState.Paused;
            PauseClips();
        }

        public void Resume()
        {
            if (m_Graph == null || m_State == PlayState.Playing) return;
            m_State = PlayState.Playing;
            EvaluateClips();
        }

        public void Stop()
        {
            m_State = PlayState.Paused;
            if (m_Graph == null) return;
            DestroyGraph();
            m_Time = 0;
            stopped?.Invoke(this);
        }

        public void Evaluate()
        {
            if (m_Graph == null) BuildGraph();
            EvaluateClips();
        }

        public void SetGenericBinding(Object key, Object value)
        {
            int i = m_BindingKeys.IndexOf(key);
            if (i >= 0) m_BindingValues[i] = value;
            else { m_BindingKeys.Add(key); m_BindingValues.Add(value); }
        }

        // Bindings are read at each frame, so the outputs always see the current ones.
        public void RebindPlayableGraphOutputs() { }

        public void RebuildGraph()
        {
            if (m_Graph != null) DestroyGraph();
            BuildGraph();
            if (m_State == PlayState.Playing) EvaluateClips();
        }

        void OnEnable()
        {
            if (m_PlayOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            if (m_State != PlayState.Playing || m_Graph == null || m_UpdateMode == DirectorUpdateMode.Manual) return;
            // In DSPClock mode this stub advances by Time.unscaledDeltaTime, unlike Unity, which
            // drives that mode from the audio DSP clock.
            m_Time += m_UpdateMode == DirectorUpdateMode.GameTime ? Time.deltaTime : Time.unscaledDeltaTime;
            double end = duration;
            if (m_Time >= end)
            {
                if (m_WrapMode == DirectorWrapMode.Loop && end > 0) m_Time %= end;
                else
                {
                    m_Time = end;
                    if (m_WrapMode == DirectorWrapMode.None) { EvaluateClips(); Stop(); return; }
                }
            }
            EvaluateClips();
        }

        void BuildGraph()
        {
            m_Graph = new PlayableGraphData { Resolver = this };
            var graph = new PlayableGraph { m_Data = m_Graph };
            m_Clips = new List<ClipState>();
            // Only each clip's own playable is created here, with no track mixers and no blending
            // between overlapping clips, unlike the track graph Unity's Timeline builds.
            if (m_PlayableAsset is TimelineAsset timeline)
            {
                foreach (var track in timeline.m_Tracks)
                {
                    if (track == null) continue;
                    foreach (var clip in track.m_Clips)
                        if (clip != null && clip.m_Asset is PlayableAsset asset)
                            Call(() => m_Clips.Add(new ClipState { Start = clip.m_Start, End = clip.end, Track = track, Playable = asset.CreatePlayable(graph, gameObject) }));
                }
            }
            else if (m_PlayableAsset != null)
                Call(() => m_Clips.Add(new ClipState { Start = 0, End = double.PositiveInfinity, Playable = m_PlayableAsset.CreatePlayable(graph, gameObject) }));
            foreach (var node in m_Graph.Nodes.ToArray())
                if (node.Behaviour != null) Call(() => node.Behaviour.OnGraphStart(new Playable(node)));
        }

        void DestroyGraph()
        {
            PauseClips();
            foreach (var node in m_Graph.Nodes.ToArray())
                if (node.Behaviour != null) Call(() => node.Behaviour.OnGraphStop(new Playable(node)));
            m_Graph.Destroyed = true;
            m_Graph = null;
            m_Clips = new List<ClipState>();
        }

        // A clip's behaviour gets OnBehaviourPlay when playback enters it, ProcessFrame while inside, OnBehaviourPause when leaving.
        void EvaluateClips()
        {
            foreach (var c in m_Clips.ToArray())
            {
                var behaviour = c.Playable.m_Node?.Behaviour;
                if (behaviour == null || m_Graph == null) continue;
                bool inside = m_Time >= c.Start && m_Time < c.End;
                if (inside && !c.Active && m_State == PlayState.Playing) { c.Active = true; Call(() => behaviour.OnBehaviourPlay(c.Playable, new FrameData())); }
                if (inside) Call(() => behaviour.ProcessFrame(c.Playable, new FrameData(), Binding(c.Track)));
                if (!inside && c.Active) { c.Active = false; Call(() => behaviour.OnBehaviourPause(c.Playable, new FrameData())); }
            }
        }

        void PauseClips()
        {
            foreach (var c in m_Clips.ToArray())
                if (c.Active) { c.Active = false; Call(() => c.Playable.m_Node.Behaviour.OnBehaviourPause(c.Playable, new FrameData())); }
        }

        object Binding(Object track)
        {
            int i = m_BindingKeys.IndexOf(track);
            return i >= 0 ? m_BindingValues[i] : null;
        }

        // The player reports an exception thrown by a playable's code and goes on, as the engine does.
        static void Call(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal override Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            var copy = (PlayableDirector)base.CloneInternal(parent, map);
            copy.m_Graph = null;
            copy.m_Clips = new List<ClipState>();
            copy.m_State = PlayState.Paused;
            copy.m_Time = 0;
            copy.stopped = null;
            return copy;
        }
    }
}
