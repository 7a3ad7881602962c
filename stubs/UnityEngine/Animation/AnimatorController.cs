// Stand-in for Unity's animator controller assets: RuntimeAnimatorController (layers, parameters, states, transitions), AnimationClip, Motion, AnimatorControllerParameter and StateMachineBehaviour.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        internal bool m_Bool;
        internal float m_Float;
        internal int m_Int;

        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }

        internal bool IsOn
        {
            get
            {
                switch (type)
                {
                    case AnimatorControllerParameterType.Float: return m_Float != 0f;
                    case AnimatorControllerParameterType.Int: return m_Int != 0;
                    default: return m_Bool;
                }
            }
        }
    }

    public class Motion : Object { }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public class AnimationClip : Motion
    {
        float m_Length;

        // For the host's scene builders and the tests: a clip of the given name and length in seconds.
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }

        public float length { get { return m_Length; } }
        // The clip's animation events: the animator sends each to its object's scripts as its state's time passes the event's time.
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
        List<AnimationEvent> m_Events = new List<AnimationEvent>();
        // A clip here carries no curves, so sampling it leaves the object as it is.
        public void SampleAnimation(GameObject go, float time) { }
    }

    // The asset the Unity editor builds; here the host's scene builders and the tests fill it with the calls below.
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string Name;
            public string Tag;
            public int Layer;
            public AnimationClip Clip;
            public StateMachineBehaviour[] Behaviours = new StateMachineBehaviour[0];
            // A state without a clip lasts one second.
            public float Length { get { return Clip != null ? Clip.length : 1f; } }
        }

        internal class Transition
        {
            public int Layer;
            public string From, To, Parameter;
            public bool Value;
            public float? Threshold;
            public float Duration;
        }

        internal readonly List<string> m_Layers = new List<string> { "Base Layer" };
        internal readonly List<AnimatorControllerParameter> m_Parameters = new List<AnimatorControllerParameter>();
        internal readonly List<State> m_States = new List<State>();
        internal readonly List<Transition> m_Transitions = new List<Transition>();

        public AnimationClip[] animationClips { get { return m_States.Where(s => s.Clip != null).Select(s => s.Clip).Distinct().ToArray(); } }

        public int AddLayer(string name) { m_Layers.Add(name); return m_Layers.Count - 1; }
        public void AddParameter(string name, AnimatorControllerParameterType type) { m_Parameters.Add(new AnimatorControllerParameter { name = name, type = type }); }
        // The first state added to a layer is its default state.
        public void AddState(string name, AnimationClip clip = null, int layer = 0, string tag = null, params StateMachineBehaviour[] behaviours)
        {
            m_States.Add(new State { Name = name, Clip = clip, Layer = layer, Tag = tag, Behaviours = behaviours ?? new StateMachineBehaviour[0] });
        }
        // from == null means any state; parameter == null means when the state's clip has played once (exit time).
        public void AddTransition(string from, string to, string parameter = null, bool value = true, float duration = 0f, int layer = 0)
        {
            m_Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = value, Duration = duration, Layer = layer });
        }
        // A transition on a float parameter: taken while it is above the threshold (above true) or below it (above false).
        public void AddFloatTransition(string from, string to, string parameter, float threshold, bool above, float duration = 0f, int layer = 0)
        {
            m_Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = above, Threshold = threshold, Duration = duration, Layer = layer });
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
