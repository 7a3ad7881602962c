// Stand-in for Unity's UnityEngine.SceneManagement: scenes are registered by name with a builder that creates their objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data?.name; } }
        public int buildIndex { get { return m_Data == null ? -1 : m_Data.buildIndex; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public int handle { get { return m_Data == null ? 0 : m_Data.handle; } }
        public bool IsValid() { return m_Data != null; }
        internal bool IsLoadedOrPending { get { return m_Data != null && m_Data.loaded; } }
        /// <summary>
        /// Unity throws an ArgumentException when the scene is not loaded. This stub filters the
        /// objects by scene with no such check, which lets Unload collect them before it clears the
        /// loaded flag.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var data = m_Data;
            return EngineLoop.AllGameObjects.Where(go => go && go.transform.parent == null && go.m_Scene.m_Data == data).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object other) { return other is Scene s && s == this; }
        public override int GetHashCode() { return handle; }
    }

    internal class SceneData
    {
        public string name; public int buildIndex; public bool loaded; public int handle;
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> s_Builders = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Action> s_Pending = new List<Action>();
        static SceneData s_Active, s_Building, s_Untitled, s_DontDestroy;
        static int s_NextHandle = 1;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        // The host registers each scene of the build, in build order, with the Action that creates its objects.
        public static void Register(string name, Action builder)
        {
            s_Builders.RemoveAll(b => b.Key == name);
            s_Builders.Add(new KeyValuePair<string, Action>(name, builder));
        }

        internal static Scene DontDestroyScene
        {
            get { return new Scene(s_DontDestroy ?? (s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true, handle = s_NextHandle++ })); }
        }
        // The scene that a new object belongs to: the one being built, else the active one.
        internal static Scene CreationScene
        {
            get
            {
                if (s_Building != null) return new Scene(s_Building);
                if (s_Active != null) return new Scene(s_Active);
                if (s_Untitled == null) { s_Untitled = new SceneData { name = "Untitled", buildIndex = -1, loaded = true, handle = s_NextHandle++ }; s_Loaded.Add(s_Untitled); s_Active = s_Untitled; }
                return new Scene(s_Untitled);
            }
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return s_Builders.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = new Scene(s_Active);
            s_Active = scene.m_Data;
            if (old != scene) Raise(activeSceneChanged, old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene(s_Loaded.FirstOrDefault(s => s.buildIndex == buildIndex)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (IndexOf(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            s_Pending.Add(() => LoadNow(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (IndexOf(sceneName) < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return null; }
            var op = new AsyncOperation();
            int readyFrame = EngineLoop.Frame + 2;
            Action step = null;
            step = () =>
            {
                if (EngineLoop.Frame < readyFrame) { op.progress = 0.5f; s_Pending.Add(step); return; }
                op.progress = 0.9f;
                if (!op.allowSceneActivation) { s_Pending.Add(step); return; }
                LoadNow(sceneName, mode);
                op.Complete();
            };
            s_Pending.Add(step);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unity returns null when a scene can't be unloaded, for example one that is invalid,
            // not loaded, or the last loaded scene. This stub always returns an operation, and for
            // a scene that is not loaded, Unload changes nothing before Complete runs.
            var op = new AsyncOperation();
            s_Pending.Add(() => { Unload(scene.m_Data); op.Complete(); });
            return op;
        }

        // Each listener is called on its own: an exception in one is logged and the others still run, as in Unity.
        static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (var d in handlers.GetInvocationList())
            {
                try { d.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static int IndexOf(string name) { return s_Builders.FindIndex(b => b.Key == name); }
        static string NameOf(int index) { return index >= 0 && index < s_Builders.Count ? s_Builders[index].Key : "#" + index; }

        internal static void ProcessPending()
        {
            var now = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var a in now) a();
        }

        static void LoadNow(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in s_Loaded.ToArray()) Unload(s);
            var data = new SceneData { name = sceneName, buildIndex = IndexOf(sceneName), handle = s_NextHandle++ };
            s_Loaded.Add(data);
            var previousBuilding = s_Building;
            s_Building = data;
            try { s_Builders[data.buildIndex].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = previousBuilding; }
            data.loaded = true;
            Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
            var scene = new Scene(data);
            foreach (var go in scene.GetRootGameObjects()) go.RefreshActive(true);
            if (mode == LoadSceneMode.Single || s_Active == null || s_Active == s_Untitled)
            {
                var old = new Scene(s_Active);
                s_Active = data;
                Time.LevelLoaded();
                Raise(activeSceneChanged, old, scene);
            }
            Raise(sceneLoaded, scene, mode);
        }

        static void Unload(SceneData data)
        {
            if (data == null || !s_Loaded.Contains(data)) return;
            var scene = new Scene(data);
            foreach (var go in scene.GetRootGameObjects()) EngineLoop.DestroyNow(go);
            data.loaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data) s_Active = s_Loaded.LastOrDefault();
            if (data != s_Untitled) Raise(sceneUnloaded, scene);
        }

        internal static void ResetScenes()
        {
            s_Loaded.Clear(); s_Pending.Clear();
            s_Active = s_Building = s_Untitled = s_DontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
