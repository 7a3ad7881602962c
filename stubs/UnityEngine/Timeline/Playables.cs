// Stand-in for Unity's UnityEngine.Playables graph types: Playable, ScriptPlayable<T>, PlayableGraph, PlayableBehaviour, PlayableAsset and FrameData.
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Carries nothing in this stub, unlike Unity's FrameData, which reports per-frame values such
    /// as deltaTime and weight.
    /// </summary>
    public struct FrameData
    {
    }

    internal sealed class PlayableGraphData
    {
        internal PlayableDirector Resolver;
        internal readonly List<PlayableNode> Nodes = new List<PlayableNode>();
        internal bool Destroyed;
    }

    internal sealed class PlayableNode
    {
        internal PlayableGraphData Graph;
        internal PlayableBehaviour Behaviour;
    }

    public struct PlayableGraph
    {
        internal PlayableGraphData m_Data;

        public bool IsValid() { return m_Data != null && !m_Data.Destroyed; }
        public Object GetResolver() { return IsValid() ? m_Data.Resolver : null; }
    }

    public struct Playable
    {
        internal PlayableNode m_Node;

        internal Playable(PlayableNode node) { m_Node = node; }

        public PlayableGraph GetGraph() { return new PlayableGraph { m_Data = m_Node?.Graph }; }

        internal static Playable Create(PlayableGraph graph, PlayableBehaviour behaviour)
        {
            var node = new PlayableNode { Graph = graph.m_Data, Behaviour = behaviour };
            graph.m_Data?.Nodes.Add(node);
            return new Playable(node);
        }
    }

    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        internal PlayableNode m_Node;

        // The new playable's behaviour is a copy of the template (a fresh T when there is none).
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            // The inputCount argument is ignored in this stub, while Unity gives the new playable
            // that many inputs.
            T behaviour = template != null ? (T)template.CloneBehaviour() : new T();
            return new ScriptPlayable<T> { m_Node = Playable.Create(graph, behaviour).m_Node };
        }

        public T GetBehaviour() { return m_Node?.Behaviour as T; }

        public static implicit operator Playable(ScriptPlayable<T> playable) { return new Playable(playable.m_Node); }
    }

    public abstract class PlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }

        internal PlayableBehaviour CloneBehaviour() { return (PlayableBehaviour)MemberwiseClone(); }
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration { get { return double.PositiveInfinity; } }
    }
}
