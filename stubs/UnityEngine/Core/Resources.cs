// Stand-in for Unity's UnityEngine.Resources: assets that the host registers under a path; a missing path loads null, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) { s_Assets[path] = asset; }
        public static Object Load(string path) { return s_Assets.TryGetValue(path, out var a) ? a : null; }
        public static Object Load(string path, Type systemTypeInstance) { var a = Load(path); return systemTypeInstance.IsInstanceOfType(a) ? a : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.Enumerate(type, true).Concat(s_Assets.Values.Where(type.IsInstanceOfType)).Distinct().ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
    }
}
