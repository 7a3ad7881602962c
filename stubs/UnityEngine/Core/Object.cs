// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's null semantics, Instantiate, Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        static int s_NextId = 1;
        readonly int m_InstanceId = s_NextId++;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyPending;

        /// <summary>
        /// The name is still returned after the object is destroyed, while Unity throws a
        /// MissingReferenceException for a destroyed object.
        /// </summary>
        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return m_InstanceId; }
        /// <summary>
        /// Only the short type name is used, giving "Cube (GameObject)", while Unity prints the
        /// full type name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && m_Destroyed); }
        public override int GetHashCode() { return m_InstanceId; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }

        internal virtual Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            // MemberwiseClone copies every field, including private fields without SerializeField.
            // Unity's Instantiate copies only serialized fields, and the others keep the values
            // from their initializers.
            var copy = (Object)MemberwiseClone();
            copy.ResetIdentity();
            map[this] = copy;
            return copy;
        }
        internal void ResetIdentity()
        {
            typeof(Object).GetField("m_InstanceId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, s_NextId++);
            m_Destroyed = false; m_DestroyPending = false;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, true, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if (t <= 0f) { EngineLoop.QueueDestroy(obj); return; }
            EngineLoop.After(t, () => { if (obj) EngineLoop.QueueDestroy(obj); });
        }
        public static void DestroyImmediate(Object obj) { if (obj) EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, while Unity refuses to destroy a persistent asset
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return Enumerate(type, includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Enumerate(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return Enumerate(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return Enumerate(type, false).ToArray(); }
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return Enumerate(type, includeInactive).ToArray(); }

        internal static IEnumerable<Object> Enumerate(Type type, bool includeInactive)
        {
            foreach (var go in EngineLoop.AllGameObjects.ToArray())
            {
                if (!go || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components.ToArray())
                    if (c && type.IsInstanceOfType(c)) yield return c;
            }
            foreach (var asset in EngineLoop.Assets.ToArray())
                if (asset && type.IsInstanceOfType(asset)) yield return asset;
        }
    }

    // Copies a GameObject tree (or a component's object) as Instantiate does, remapping references inside the copy.
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var map0 = new Dictionary<object, object>();
                var copy0 = original.CloneInternal(null, map0);
                RemapFields(copy0, map0);
                copy0.name = original.name + "(Clone)";
                return copy0;
            }
            var map = new Dictionary<object, object>();
            var goCopy = CloneTree(sourceGo, map);
            foreach (var o in map.Values.ToArray()) RemapFields(o, map);
            goCopy.name = sourceGo.name + "(Clone)";
            var t = goCopy.transform;
            t.m_Parent = null;
            if (position.HasValue) { t.localPosition = position.Value; t.localRotation = rotation.Value; }
            else if (worldStays) { t.localPosition = sourceGo.transform.position; t.localRotation = sourceGo.transform.rotation; }
            if (parent != null) t.SetParent(parent, worldStays || position.HasValue);
            goCopy.MoveToScene(parent != null ? parent.gameObject.scene : SceneManagement.SceneManager.CreationScene);
            EngineLoop.Register(goCopy, true);
            goCopy.RefreshActive(true);
            return original is GameObject ? (Object)goCopy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = (GameObject)src.CloneShallow();
            map[src] = go;
            go.m_Components = new List<Component>();
            foreach (var c in src.m_Components)
            {
                var cc = (Component)c.CloneInternal(null, map);
                cc.m_GameObject = go;
                go.m_Components.Add(cc);
            }
            var t = go.transform;
            t.m_Children = new List<Transform>();
            foreach (var child in src.transform.m_Children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.m_Parent = t;
                t.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        static void RemapFields(object obj, Dictionary<object, object> map)
        {
            for (var type = obj.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                if (type.Assembly == typeof(Object).Assembly && type.Namespace == "UnityEngine" && (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))) continue;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly && f.FieldType.IsValueType) continue;
                    var v = f.GetValue(obj);
                    if (v == null) continue;
                    var nv = CopyValue(v, map, 0);
                    if (!ReferenceEquals(nv, v)) f.SetValue(obj, nv);
                }
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : v;
            // Unity never serializes delegates: a copy holds none of the original's runtime listeners.
            if (v is Delegate) return null;
            // A value reached at depth 5 or more is kept as the same reference as in the original.
            // Unity copies serialized plain-class fields by value down to a depth limit of ten.
            if (depth > 4 || v is string) return v;
            var type = v.GetType();
            if (type.IsArray)
            {
                var arr = (Array)v;
                if (arr.Rank > 1) return arr.Clone();
                bool delegates = typeof(Delegate).IsAssignableFrom(type.GetElementType());
                var copy = Array.CreateInstance(type.GetElementType(), delegates ? 0 : arr.Length);
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                if (!typeof(Delegate).IsAssignableFrom(type.GetGenericArguments()[0]))
                    foreach (var item in (IList)v) list.Add(CopyValue(item, map, depth + 1));
                return list;
            }
            if (!type.IsValueType && type.IsSerializable && type.Namespace != "System" && !(v is IEnumerable))
            {
                // The map keeps two fields that share one plain object pointing at one copy.
                // Unity's serializer, without SerializeReference, gives each field its own
                // separate copy.
                if (map.TryGetValue(v, out var done)) return done;
                var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                map[v] = copy;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var fv = f.GetValue(copy);
                        if (fv != null) f.SetValue(copy, CopyValue(fv, map, depth + 1));
                    }
                return copy;
            }
            return v;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Assets.Add(so);
            EngineLoop.Message(so, "Awake");
            EngineLoop.Message(so, "OnEnable");
            return so;
        }
    }
}
