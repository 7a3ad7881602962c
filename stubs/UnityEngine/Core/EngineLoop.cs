// Stand-in for the Unity player's frame loop: life-cycle messages, coroutines, Invoke, deferred Destroy and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> AllGameObjects = new List<GameObject>();
        internal static readonly List<Object> Assets = new List<Object>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float s_FixedAccumulator;

        // Length of one frame in seconds (unscaled).
        public static float FrameTime = 0.02f;
        public static bool QuitRequested { get; internal set; }
        public static int Frame { get; private set; }

        class InvokeEntry { public object Owner; public string Name; public Action Action; public float Due; public float Repeat; }

        public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime)); }

        public static void Step()
        {
            Frame++;
            Time.Advance(FrameTime);
            RunStarts();
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.Fixed);
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(Phase.Update);
            Broadcast("LateUpdate");
            // OnGUI runs once per frame here, while Unity can call OnGUI several times in a frame,
            // once for each GUI event such as layout, repaint and input.
            Broadcast("OnGUI");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            SceneManagement.SceneManager.ProcessPending();
        }

        // Clears every object, scene, timer and clock: a fresh player for the next run or test.
        public static void Reset()
        {
            foreach (var go in AllGameObjects.ToArray())
                if (go && go.transform.parent == null)
                {
                    try { DestroyNow(go); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            AllGameObjects.Clear(); Assets.Clear(); s_DestroyQueue.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
            s_FixedAccumulator = 0f; Frame = 0; QuitRequested = false;
            Time.ResetClock();
            SceneManagement.SceneManager.ResetScenes();
            Input.ResetInput();
            PlayerPrefs.Reload();
        }

        internal static void Register(GameObject go, bool recursive)
        {
            if (!AllGameObjects.Contains(go)) AllGameObjects.Add(go);
            if (recursive) foreach (var c in go.transform.m_Children) Register(c.gameObject, true);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                var pending = Behaviours().Where(b => b.m_Awoken && !b.m_Started && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0) return;
                // The application has focus: as in Unity, each behaviour hears it once it has started.
                foreach (var b in pending) if (!b.m_Started && b && b.isActiveAndEnabled) { b.m_Started = true; Message(b, "Start"); Message(b, "OnApplicationFocus", true); }
            }
        }

        // Every Behaviour gets the messages, so built-in stand-in components can keep time with a private Update too.
        static IEnumerable<Behaviour> Behaviours()
        {
            foreach (var go in AllGameObjects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is Behaviour b) yield return b;
        }

        internal static void Broadcast(string method)
        {
            foreach (var b in Behaviours())
                if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Message(b, method);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethod);
            s_Methods[key] = m;
            return m;
        }

        // Calls the named message on a target (as Unity's messaging does); a returned IEnumerator runs as a coroutine.
        public static bool Message(object target, string method, object arg = null)
        {
            var m = arg == null ? FindMethod(target.GetType(), method, 0) : null;
            if (m == null) m = FindMethod(target.GetType(), method, 1);
            if (m == null && arg != null) m = FindMethod(target.GetType(), method, 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return false;
            try
            {
                var result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine, method);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        // ---- coroutines ----
        internal enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            // As in Unity: a routine that ends within its first step leaves no Coroutine behind (null).
            return c.Done ? null : c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_Coroutines.ToArray()) if (c.Owner == (object)owner && match(c)) Finish(c);
        }
        internal static void StopCoroutinesOf(GameObject go)
        {
            foreach (var c in s_Coroutines.ToArray()) if (c.Owner is Component comp && comp.m_GameObject == go) Finish(c);
        }
        static void Finish(Coroutine c) { c.Done = true; s_Coroutines.Remove(c); }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Owner is Object o && !o) { Finish(c); return; }
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.Done) return;
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.Wait = y;
                c.YieldFrame = Frame;
                if (y is WaitForSeconds ws) c.WaitUntilTime = Time.time + ws.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.Wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= c.WaitUntilTime - 1e-5f;
                case CustomYieldInstruction cy: return phase == Phase.Update && !cy.keepWaiting;
                case Coroutine other: return phase == Phase.Update && other.Done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update && c.YieldFrame < Frame;
            }
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner is Object o && !o) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        // ---- Invoke and timers ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Name = name, Due = Time.time + delay, Repeat = repeat });
        }
        internal static void After(float delay, Action action)
        {
            s_Invokes.Add(new InvokeEntry { Action = action, Due = Time.time + delay, Repeat = -1f });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (name == null || e.Name == name));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_Invokes.Any(e => e.Owner == (object)owner && (name == null || e.Name == name));
        }
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.OrderBy(e => e.Due).ToArray())
            {
                if (e.Due > Time.time + 1e-5f || !s_Invokes.Contains(e)) continue;
                if (e.Owner is Object o && !o) { s_Invokes.Remove(e); continue; }
                if (e.Repeat > 0f) e.Due += e.Repeat; else s_Invokes.Remove(e);
                if (e.Action != null) e.Action();
                else if (e.Owner is MonoBehaviour mb && mb.gameObject.activeInHierarchy && !Message(mb, e.Name))
                    Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + e.Name + " couldn't be called.");
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj)
        {
            if (obj.m_DestroyPending) return;
            obj.m_DestroyPending = true;
            s_DestroyQueue.Add(obj);
        }
        static void ProcessDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var obj = s_DestroyQueue[0];
                s_DestroyQueue.RemoveAt(0);
                if (!obj.m_Destroyed) DestroyNow(obj);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            // Passing a Transform destroys its whole GameObject (the Transform branch below),
            // while Unity refuses to destroy a Transform component and logs an error.
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var comp in go.m_Components.ToArray()) if (comp is Behaviour b) DestroyBehaviour(b);
                go.m_ActiveInHierarchy = false;
                StopCoroutinesOf(go);
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
                foreach (var comp in go.m_Components) comp.m_Destroyed = true;
                go.m_Destroyed = true;
                AllGameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component comp)
            {
                if (comp is Behaviour b) DestroyBehaviour(b);
                comp.m_Destroyed = true;
                comp.m_GameObject?.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
                Assets.Remove(obj);
            }
        }
        static void DestroyBehaviour(Behaviour b)
        {
            if (b.m_Destroyed) return;
            if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Message(b, "OnDisable"); }
            if (b.m_Awoken) Message(b, "OnDestroy");
            if (b is MonoBehaviour mb) { StopCoroutine(mb, c => true); CancelInvoke(mb, null); }
            b.m_Destroyed = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal object Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int YieldFrame;
        internal float WaitUntilTime;
        internal bool Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until - 1e-5f; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; progress = 1f; completed?.Invoke(this); }
    }
}
