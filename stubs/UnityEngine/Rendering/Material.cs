// Stand-in for Unity's UnityEngine.Material, MaterialPropertyBlock and Shader: properties kept by name, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_Names = new List<string>();
        internal static readonly Dictionary<string, float> GlobalFloats = new Dictionary<string, float>();
        internal static readonly Dictionary<string, Vector4> GlobalVectors = new Dictionary<string, Vector4>();
        internal static readonly Dictionary<string, Texture> GlobalTextures = new Dictionary<string, Texture>();

        // A shader here is only its name: the first Find of a name makes it, later ones return the same object.
        public static Shader Find(string name)
        {
            // Unity's Shader.Find returns null for a name with no matching shader, while this stub
            // makes a shader for any name.
            if (!s_Shaders.TryGetValue(name, out var shader))
                s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out var id))
            {
                id = s_Names.Count;
                s_Ids[name] = id;
                s_Names.Add(name);
            }
            return id;
        }
        internal static string IDToName(int id) { return s_Names[id]; }

        public static void SetGlobalFloat(string name, float value) { GlobalFloats[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { GlobalVectors[name] = value; }
        public static void SetGlobalColor(string name, Color value) { GlobalVectors[name] = Material.ToVector(value); }
        public static void SetGlobalTexture(string name, Texture value) { GlobalTextures[name] = value; }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// Unity answers from the properties the shader declares. This stub answers only whether
        /// the property was set on this material, so a fresh material reports none.
        /// </summary>
        public bool HasProperty(string name) { return m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name); }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInt(string name, int value) { m_Floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { m_Vectors[name] = ToVector(value); }
        public Color GetColor(string name) { var v = m_Vectors.TryGetValue(name, out var c) ? c : default(Vector4); return new Color(v.x, v.y, v.z, v.w); }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        // A texture's scale and offset are kept as the vector "<name>_ST" = (scale x, scale y, offset x, offset y).
        public Vector2 GetTextureOffset(string name) { var st = GetST(name); return new Vector2(st.z, st.w); }
        public void SetTextureOffset(string name, Vector2 value) { var st = GetST(name); m_Vectors[name + "_ST"] = new Vector4(st.x, st.y, value.x, value.y); }

        // Selects the pass for immediate-mode drawing; nothing draws here.
        public bool SetPass(int pass) { return true; }

        Vector4 GetST(string texture) { return m_Vectors.TryGetValue(texture + "_ST", out var st) ? st : new Vector4(1f, 1f, 0f, 0f); }
        internal static Vector4 ToVector(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }

        internal override Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            var copy = (Material)base.CloneInternal(parent, map);
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            return copy;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> Vectors = new Dictionary<string, Vector4>();

        public void SetFloat(string name, float value) { Floats[name] = value; }
        public void SetVector(string name, Vector4 value) { Vectors[name] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            Floats.Clear(); Vectors.Clear();
            foreach (var kv in other.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in other.Vectors) Vectors[kv.Key] = kv.Value;
        }
    }
}
