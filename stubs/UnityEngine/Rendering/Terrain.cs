// Stand-in for Unity's UnityEngine.Terrain, TerrainData, SplatPrototype and TreePrototype: a terrain keeps its heightmap, alphamaps and splat textures and answers height and texture queries from them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class SplatPrototype
    {
        public Texture2D texture { get; set; }
    }

    /// <summary>
    /// This class holds nothing, while Unity's TreePrototype carries a prefab and a bendFactor.
    /// </summary>
    public class TreePrototype { }

    public class TerrainData : Object
    {
        float[,] m_Heights = new float[0, 0];
        float[,,] m_Alphamaps = new float[0, 0, 0];
        SplatPrototype[] m_Splats = new SplatPrototype[0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        // Heights are kept as [y, x] samples from 0 to 1 of size.y, as in Unity.
        public int heightmapResolution
        {
            get { return m_Heights.GetLength(0); }
            // Unity rounds the resolution to a power of two plus one within its allowed range.
            // This stub takes the value as given and starts a new heightmap of zeros, discarding
            // heights already set.
            set { m_Heights = new float[value, value]; }
        }
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    m_Heights[yBase + y, xBase + x] = heights[y, x];
        }

        public int alphamapWidth { get { return m_Alphamaps.GetLength(1); } }
        public int alphamapHeight { get { return m_Alphamaps.GetLength(0); } }

        // Alphamaps are [y, x, layer] weights; setting past the current edge grows the map.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int layers = m_Alphamaps.GetLength(2);
            var result = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        result[j, i, l] = m_Alphamaps[y + j, x + i, l];
            return result;
        }
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            // Unity sizes alphamaps by alphamapResolution and the splat layer count, and rejects a
            // map that runs past them. Here the size grows to fit whatever map is set.
            int h = Math.Max(alphamapHeight, y + map.GetLength(0)), w = Math.Max(alphamapWidth, x + map.GetLength(1));
            int layers = Math.Max(m_Alphamaps.GetLength(2), map.GetLength(2));
            if (h != alphamapHeight || w != alphamapWidth || layers != m_Alphamaps.GetLength(2))
            {
                var grown = new float[h, w, layers];
                for (int j = 0; j < alphamapHeight; j++)
                    for (int i = 0; i < alphamapWidth; i++)
                        for (int l = 0; l < m_Alphamaps.GetLength(2); l++)
                            grown[j, i, l] = m_Alphamaps[j, i, l];
                m_Alphamaps = grown;
            }
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++)
                        m_Alphamaps[y + j, x + i, l] = map[j, i, l];
        }

        public SplatPrototype[] splatPrototypes
        {
            get { return (SplatPrototype[])m_Splats.Clone(); }
            set { m_Splats = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone(); }
        }

        // Height above the terrain's origin at a point given relative to it, bilinear between samples.
        internal float HeightAt(float localX, float localZ)
        {
            int res = heightmapResolution;
            if (res == 0 || size.x <= 0f || size.z <= 0f) return 0f;
            float fx = Mathf.Clamp01(localX / size.x) * (res - 1), fz = Mathf.Clamp01(localZ / size.z) * (res - 1);
            int x0 = (int)fx, z0 = (int)fz, x1 = Math.Min(x0 + 1, res - 1), z1 = Math.Min(z0 + 1, res - 1);
            float tx = fx - x0, tz = fz - z0;
            float a = Mathf.Lerp(m_Heights[z0, x0], m_Heights[z0, x1], tx);
            float b = Mathf.Lerp(m_Heights[z1, x0], m_Heights[z1, x1], tx);
            return Mathf.Lerp(a, b, tz) * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        static readonly List<Terrain> s_Enabled = new List<Terrain>();

        public TerrainData terrainData { get; set; }

        // The first enabled terrain.
        public static Terrain activeTerrain
        {
            get
            {
                s_Enabled.RemoveAll(t => !t);
                foreach (var t in s_Enabled)
                    if (t.isActiveAndEnabled) return t;
                return null;
            }
        }

        public Vector3 GetPosition() { return transform.position; }

        // World height of the terrain surface below a point, measured from the terrain's own y.
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            var origin = transform.position;
            return terrainData.HeightAt(worldPosition.x - origin.x, worldPosition.z - origin.z);
        }

        void OnEnable() { if (!s_Enabled.Contains(this)) s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }
    }
}
