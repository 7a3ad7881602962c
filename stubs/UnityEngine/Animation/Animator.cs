// Stand-in for Unity's UnityEngine.Animator: parameters, the current state of each layer (with a time that advances), transitions from its controller, target matching; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AvatarTarget { Root = 0, RightFoot = 3, RightHand = 5 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public struct MatchTargetWeightMask
    {
        internal Vector3 m_Position;
        internal float m_Rotation;

        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight)
        {
            m_Position = positionXYZWeight;
            m_Rotation = rotationWeight;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal string m_Layer;
        internal string m_Tag;
        internal float m_Time;
        internal float m_Length;

        public float normalizedTime { get { return m_Length > 0f ? m_Time / m_Length : 0f; } }
        public float length { get { return m_Length; } }
        public int shortNameHash { get { return Animator.Hash(ShortName(m_Name)); } }
        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == ShortName(m_Name) || name == m_Layer + "." + m_Name);
        }
        public bool IsTag(string tag) { return m_Name != null && (m_Tag ?? "") == tag; }
        public override string ToString() { return "AnimatorStateInfo(" + m_Layer + "." + m_Name + ", " + normalizedTime + ")"; }

        static string ShortName(string name) { return name == null ? "" : name.Substring(name.LastIndexOf('.') + 1); }
    }

    public class Animator : Behaviour
    {
        class LayerState
        {
            public string Name;
            public RuntimeAnimatorController.State State;
            public float Time;
            public float TransitionLeft;
            public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
        }

        class Match
        {
            public Vector3 Position;
            public Quaternion Rotation;
            public MatchTargetWeightMask Mask;
            public float Start, End;
            public string StateName;
            public bool Begun;
            public Vector3 FromPosition;
            public Quaternion FromRotation;
        }

        RuntimeAnimatorController m_Controller;
        RuntimeAnimatorController m_Bound;
        bool m_IsBound;
        List<LayerState> m_Layers;
        Dictionary<string, AnimatorControllerParameter> m_Params;
        Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>> m_StateBehaviours;
        Dictionary<AvatarIKGoal, Vector3> m_IKPositions;
        Dictionary<AvatarIKGoal, float> m_IKWeights;
        Match m_Match;
        Vector3 m_DeltaPosition;
        Quaternion m_DeltaRotation = Quaternion.identity;
        float m_LastDelta;

        public Animator() { ResetRuntime(); }

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_IsBound = false; }
        }
        public bool isMatchingTarget { get { return m_Match != null; } }
        public Vector3 velocity { get { return m_LastDelta > 0f ? m_DeltaPosition / m_LastDelta : Vector3.zero; } }
        public AnimatorControllerParameter[] parameters { get { Bind(); return m_Params.Values.ToArray(); } }
        public int parameterCount { get { Bind(); return m_Params.Count; } }

        // ---- parameters ----
        public bool GetBool(string name) { return Param(name, AnimatorControllerParameterType.Bool, false)?.m_Bool ?? false; }
        public void SetBool(string name, bool value) { Param(name, AnimatorControllerParameterType.Bool, true).m_Bool = value; }
        public float GetFloat(string name) { return Param(name, AnimatorControllerParameterType.Float, false)?.m_Float ?? 0f; }
        public void SetFloat(string name, float value) { Param(name, AnimatorControllerParameterType.Float, true).m_Float = value; }
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            var p = Param(name, AnimatorControllerParameterType.Float, true);
            p.m_Float = dampTime <= 0f ? value : p.m_Float + (value - p.m_Float) * (1f - (float)Math.Exp(-deltaTime / dampTime));
        }
        public int GetInteger(string name) { return Param(name, AnimatorControllerParameterType.Int, false)?.m_Int ?? 0; }
        public void SetInteger(string name, int value) { Param(name, AnimatorControllerParameterType.Int, true).m_Int = value; }
        public void SetTrigger(string name) { Param(name, AnimatorControllerParameterType.Trigger, true).m_Bool = true; }
        public void ResetTrigger(string name) { Param(name, AnimatorControllerParameterType.Trigger, true).m_Bool = false; }

        /// <summary>
        /// Every setter, SetTrigger and ResetTrigger here create a parameter that the controller
        /// lacks and keep its value, and the getters read a missing one as false or 0; Unity
        /// instead logs that the parameter does not exist and stores nothing.
        /// </summary>
        AnimatorControllerParameter Param(string name, AnimatorControllerParameterType type, bool create)
        {
            Bind();
            name = name ?? "";
            if (m_Params.TryGetValue(name, out var p)) return p;
            if (!create) return null;
            p = new AnimatorControllerParameter { name = name, type = type };
            m_Params[name] = p;
            return p;
        }

        // ---- states ----
        public int GetLayerIndex(string layerName) { Bind(); return m_Layers.FindIndex(l => l.Name == layerName); }
        public bool IsInTransition(int layerIndex) { return Layer(layerIndex).TransitionLeft > 0f; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = Layer(layerIndex);
            return new AnimatorStateInfo { m_Name = l.State?.Name, m_Layer = l.Name, m_Tag = l.State?.Tag, m_Time = l.Time, m_Length = l.State?.Length ?? 0f };
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName, layer, 0f, normalizedTime, false); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(NameOf(stateNameHash), layer, 0f, normalizedTime, false); }
        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
            Enter(stateName, -1, normalizedTransitionDuration, float.NegativeInfinity, false);
        }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { CrossFadeInFixedTime(stateName, fixedTransitionDuration, -1, 0f); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) { CrossFadeInFixedTime(stateName, fixedTransitionDuration, layer, 0f); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer, float fixedTimeOffset)
        {
            Enter(stateName, layer, fixedTransitionDuration, fixedTimeOffset, true);
        }

        public void Rebind() { m_IsBound = false; Bind(); }
        public void Update(float deltaTime) { Bind(); Advance(deltaTime); }

        // ---- target matching, root motion and IK ----
        // There is no skeleton: the whole object (its root) is brought to the target, whatever body part is named.
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime)
        {
            m_Match = new Match
            {
                Position = matchPosition, Rotation = matchRotation, Mask = weightMask,
                Start = startNormalizedTime, End = Mathf.Max(startNormalizedTime, targetNormalizedTime), StateName = Layer(0).State?.Name
            };
        }
        public void InterruptMatchTarget() { InterruptMatchTarget(true); }
        public void InterruptMatchTarget(bool completeMatch)
        {
            if (m_Match != null && completeMatch) MoveTowardsMatch(1f, true);
            m_Match = null;
        }
        public void ApplyBuiltinRootMotion()
        {
            transform.position += m_DeltaPosition;
            transform.rotation = m_DeltaRotation * transform.rotation;
        }
        /// <summary>
        /// IK goals and weights are only stored here and nothing reads them; Unity applies them to
        /// a humanoid's limbs and accepts them only during OnAnimatorIK, warning otherwise.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_IKPositions[goal] = goalPosition; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_IKWeights[goal] = Mathf.Clamp01(value); }

        // ---- the frame loop ----
        void Update() { if (updateMode != AnimatorUpdateMode.AnimatePhysics) Step(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime); }
        void FixedUpdate() { if (updateMode == AnimatorUpdateMode.AnimatePhysics) Step(Time.fixedDeltaTime); }

        void Step(float dt)
        {
            Bind();
            Advance(dt);
            for (int i = 0; i < m_Layers.Count; i++)
            {
                var l = m_Layers[i];
                if (l.State == null) continue;
                var info = GetCurrentAnimatorStateInfo(i);
                foreach (var b in l.Behaviours.ToArray()) if (b) b.OnStateUpdate(this, info, i);
            }
        }

        void Advance(float dt)
        {
            float scaled = dt * speed;
            foreach (var l in m_Layers.ToArray())
            {
                if (l.State == null) continue;
                var state = l.State;
                float before = l.Time;
                l.Time += scaled;
                l.TransitionLeft = Mathf.Max(0f, l.TransitionLeft - scaled);
                FireEvents(state, before, l.Time);
            }
            for (int i = 0; i < m_Layers.Count; i++) TryTransitions(i);
            m_DeltaPosition = Vector3.zero;
            m_DeltaRotation = Quaternion.identity;
            m_LastDelta = dt;
            if (m_Match != null)
            {
                var info = GetCurrentAnimatorStateInfo(0);
                if (info.m_Name != m_Match.StateName) m_Match = null;
                else if (info.normalizedTime >= m_Match.Start)
                {
                    float span = m_Match.End - m_Match.Start;
                    float progress = span > 0f ? Mathf.Clamp01((info.normalizedTime - m_Match.Start) / span) : 1f;
                    MoveTowardsMatch(progress, false);
                    if (progress >= 1f) m_Match = null;
                }
            }
            // Scripts with OnAnimatorMove hear from every update and take the root motion over.
            bool handled = false;
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
                if (c.isActiveAndEnabled && EngineLoop.FindMethod(c.GetType(), "OnAnimatorMove", 0) != null) { handled = true; EngineLoop.Message(c, "OnAnimatorMove"); }
            if (!handled && applyRootMotion) ApplyBuiltinRootMotion();
        }

        // The clip's events whose time the state passed in (from, to], the clip looping; each goes to the object's scripts
        // with the parameter its method takes (none, an int, a float, a string or an object).
        void FireEvents(RuntimeAnimatorController.State state, float from, float to)
        {
            var clip = state.Clip;
            if (clip == null || clip.length <= 0f || to <= from) return;
            foreach (var evt in clip.events)
            {
                if (string.IsNullOrEmpty(evt.functionName)) continue;
                for (float t = (float)Math.Floor(from / clip.length) * clip.length + evt.time; t <= to; t += clip.length)
                {
                    if (t <= from) continue;
                    foreach (var c in gameObject.GetComponents<MonoBehaviour>())
                    {
                        if (!c.isActiveAndEnabled) continue;
                        var m = EngineLoop.FindMethod(c.GetType(), evt.functionName, 1);
                        object arg = null;
                        if (m != null)
                        {
                            var pt = m.GetParameters()[0].ParameterType;
                            // A handler whose parameter has any other type, AnimationEvent
                            // included, gets the event's object reference here; Unity passes a
                            // handler taking an AnimationEvent the event itself.
                            arg = pt == typeof(int) ? evt.intParameter : pt == typeof(float) ? evt.floatParameter : pt == typeof(string) ? (object)evt.stringParameter : evt.objectReferenceParameter;
                        }
                        EngineLoop.Message(c, evt.functionName, arg);
                    }
                }
            }
        }

        // Root motion that brings the object to the matched target: a share of what remains, by progress and weight.
        void MoveTowardsMatch(float progress, bool now)
        {
            var m = m_Match;
            var t = transform;
            if (!m.Begun) { m.Begun = true; m.FromPosition = t.position; m.FromRotation = t.rotation; }
            var wanted = Vector3.Lerp(m.FromPosition, m.Position, progress);
            var delta = Vector3.Scale(m.Mask.m_Position, wanted - t.position);
            var wantedRot = Quaternion.Slerp(m.FromRotation, m.Rotation, progress);
            var deltaRot = Quaternion.Slerp(Quaternion.identity, wantedRot * Quaternion.Inverse(t.rotation), m.Mask.m_Rotation);
            if (now) { t.position += delta; t.rotation = deltaRot * t.rotation; return; }
            m_DeltaPosition += delta;
            m_DeltaRotation = deltaRot * m_DeltaRotation;
        }

        /// <summary>
        /// Each transition here tests at most one parameter, and one without a parameter fires only
        /// once the state has run its full length; Unity transitions can combine several conditions
        /// and set their own exit time.
        /// </summary>
        void TryTransitions(int layer)
        {
            var l = m_Layers[layer];
            if (m_Bound == null || l.State == null) return;
            foreach (var tr in m_Bound.m_Transitions)
            {
                if (tr.Layer != layer || tr.To == l.State.Name || (tr.From != null && tr.From != l.State.Name)) continue;
                if (tr.Parameter == null)
                {
                    if (l.State.Length <= 0f || l.Time < l.State.Length) continue;
                }
                else
                {
                    if (!m_Params.TryGetValue(tr.Parameter, out var p)) continue;
                    if (tr.Threshold.HasValue ? (p.m_Float > tr.Threshold.Value) != tr.Value : p.IsOn != tr.Value) continue;
                    if (p.type == AnimatorControllerParameterType.Trigger) p.m_Bool = false;
                }
                Enter(tr.To, layer, tr.Duration, 0f, true);
                return;
            }
        }

        void Enter(string stateName, int layer, float transition, float startTime, bool fixedTime)
        {
            Bind();
            var state = m_Bound?.m_States.FirstOrDefault(s => (layer < 0 || s.Layer == layer) && (s.Name == stateName || Layer(s.Layer).Name + "." + s.Name == stateName));
            if (layer < 0) layer = state?.Layer ?? 0;
            var l = Layer(layer);
            if (state == null && stateName == null) { Debug.LogWarning("Animator.Play: State could not be found"); return; }
            // An unknown state name still becomes the layer's current state, with no clip and no
            // length; Unity warns that the state could not be found and leaves the layer where it
            // was.
            if (state == null) state = new RuntimeAnimatorController.State { Name = stateName, Layer = layer };
            var previous = l.State;
            if (previous != null && previous.Name == state.Name && float.IsNegativeInfinity(startTime) && transition <= 0f) return;
            // Switching is immediate even for a cross-fade: the new state is current at once,
            // OnStateExit and OnStateEnter run together, and the fade only counts down for
            // IsInTransition; in Unity the old state stays current until the fade ends, the new
            // one shows in GetNextAnimatorStateInfo, and OnStateExit comes at the end.
            if (previous != null)
            {
                var info = GetCurrentAnimatorStateInfo(layer);
                foreach (var b in l.Behaviours.ToArray()) if (b) b.OnStateExit(this, info, layer);
            }
            l.State = state;
            l.Time = float.IsNegativeInfinity(startTime) ? 0f : fixedTime ? startTime : startTime * state.Length;
            l.TransitionLeft = previous == null ? 0f : fixedTime ? transition : transition * state.Length;
            s_Names[Hash(state.Name.Substring(state.Name.LastIndexOf('.') + 1))] = state.Name;
            l.Behaviours = m_StateBehaviours.TryGetValue(state, out var list) ? list : new List<StateMachineBehaviour>();
            var entered = GetCurrentAnimatorStateInfo(layer);
            foreach (var b in l.Behaviours.ToArray()) if (b) b.OnStateEnter(this, entered, layer);
        }

        /// <summary>
        /// An index past the last layer adds layers named "Layer n" up to it instead of failing;
        /// Unity reports an invalid layer index.
        /// </summary>
        LayerState Layer(int index)
        {
            Bind();
            while (m_Layers.Count <= index) m_Layers.Add(new LayerState { Name = m_Layers.Count == 0 ? "Base Layer" : "Layer " + m_Layers.Count });
            return m_Layers[index];
        }

        // Takes up the controller: its layers, parameters at their defaults, a copy of each state's behaviours, then each layer's first state.
        void Bind()
        {
            if (m_IsBound) return;
            m_IsBound = true;
            m_Bound = m_Controller;
            var kept = m_Params;
            ResetRuntime();
            // With no controller, parameters set earlier are kept and can be read back; Unity
            // instead warns that the Animator is not playing an AnimatorController.
            if (m_Bound == null) { m_Params = kept; return; }
            foreach (var name in m_Bound.m_Layers) m_Layers.Add(new LayerState { Name = name });
            // Each parameter is rebuilt from its name and type only, so a default value held by
            // the controller is not copied; Unity starts each parameter at the controller's
            // default.
            foreach (var p in m_Bound.m_Parameters) m_Params[p.name] = new AnimatorControllerParameter { name = p.name, type = p.type };
            foreach (var s in m_Bound.m_States) m_StateBehaviours[s] = s.Behaviours.Where(b => b).Select(b => Instantiate(b)).ToList();
            for (int i = 0; i < m_Layers.Count; i++)
            {
                var first = m_Bound.m_States.FirstOrDefault(s => s.Layer == i);
                if (first != null) Enter(first.Name, i, 0f, 0f, true);
            }
        }

        void ResetRuntime()
        {
            m_Layers = new List<LayerState>();
            m_Params = new Dictionary<string, AnimatorControllerParameter>();
            m_StateBehaviours = new Dictionary<RuntimeAnimatorController.State, List<StateMachineBehaviour>>();
            m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
            m_IKWeights = new Dictionary<AvatarIKGoal, float>();
            m_Match = null;
        }

        internal override Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            var copy = (Animator)base.CloneInternal(parent, map);
            copy.m_IsBound = false;
            copy.m_Params = new Dictionary<string, AnimatorControllerParameter>();
            return copy;
        }

        // ---- state name hashes (CRC-32 of the name, as a stable id) ----
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        static uint[] s_Table;

        internal static int Hash(string text)
        {
            if (s_Table == null)
            {
                s_Table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    s_Table[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(text ?? "")) crc = s_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        string NameOf(int hash)
        {
            Bind();
            var s = m_Bound?.m_States.FirstOrDefault(st => Hash(st.Name.Substring(st.Name.LastIndexOf('.') + 1)) == hash || Hash(st.Name) == hash);
            if (s != null) return s.Name;
            return s_Names.TryGetValue(hash, out var name) ? name : null;
        }
    }
}
