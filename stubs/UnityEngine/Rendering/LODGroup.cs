// Stand-in for Unity's UnityEngine.LODGroup and LOD: the group keeps its levels and the level forced on it.
namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        LOD[] m_Lods = new LOD[0];
        // -1 lets the group choose by screen size again, as in Unity.
        internal int m_ForcedLod = -1;

        public int lodCount { get { return m_Lods.Length; } }
        public LOD[] GetLODs() { return (LOD[])m_Lods.Clone(); }
        public void SetLODs(LOD[] lods) { m_Lods = (LOD[])lods.Clone(); }
        public void ForceLOD(int index) { m_ForcedLod = index; }
    }
}
