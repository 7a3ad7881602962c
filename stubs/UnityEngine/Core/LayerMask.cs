// Stand-in for Unity's UnityEngine.LayerMask: a bit mask over the 32 layers, with Unity's built-in layer names and the
// project's own user layers (Unity keeps those in the project's tag manager; the host names them at start).
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        // For the host: names one of the user layers (8 to 31), as the project's tag manager does.
        public static void SetUserLayerName(int layer, string layerName)
        {
            if (layer < 8 || layer > 31) throw new System.ArgumentOutOfRangeException(nameof(layer), "user layers are 8 to 31");
            s_Names[layer] = layerName ?? "";
        }

        public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}
