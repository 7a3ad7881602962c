// Stand-in for Edelweiss's Decal System (Edelweiss.DecalSystem): decal projectors gathered into a decals mesh and shown by DS_Decals; no geometry is built, nothing draws.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class DS_Decals : MonoBehaviour
    {
        public Rect[] CurrentUvRectangles = { new Rect(0f, 0f, 1f, 1f) };

        internal readonly List<DecalProjector> m_ShownProjectors = new List<DecalProjector>();

        /// <summary>
        /// Edelweiss fills this component's meshes from the decals mesh here; this stub builds none
        /// and only copies the decals mesh's projector list.
        /// </summary>
        public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
        {
            m_ShownProjectors.Clear();
            m_ShownProjectors.AddRange(decalsMesh.m_Projectors);
        }
    }

    public class DecalProjector
    {
        internal readonly Vector3 m_Position;
        internal readonly Quaternion m_Rotation;
        internal readonly Vector3 m_Scale;
        internal readonly float m_CullingAngle;
        internal readonly float m_MeshOffset;
        internal readonly int m_UVRectangleIndex;
        internal readonly int m_UV2RectangleIndex;
        internal readonly List<(Mesh mesh, Matrix4x4 worldToMesh, Matrix4x4 meshToWorld)> m_Sources = new List<(Mesh, Matrix4x4, Matrix4x4)>();
        internal bool m_Cut;
        internal bool m_Offset;

        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uvRectangleIndex, int uv2RectangleIndex)
        {
            m_Position = position;
            m_Rotation = rotation;
            m_Scale = scale;
            m_CullingAngle = cullingAngle;
            m_MeshOffset = meshOffset;
            m_UVRectangleIndex = uvRectangleIndex;
            m_UV2RectangleIndex = uv2RectangleIndex;
        }
    }

    // The last projector added is the active one: meshes added, cuts and offsets apply to it.
    public class DecalsMesh
    {
        internal DS_Decals m_Decals;
        internal readonly List<DecalProjector> m_Projectors = new List<DecalProjector>();

        public DecalsMesh(DS_Decals decals)
        {
            Initialize(decals);
        }

        internal DecalProjector ActiveProjector { get { return m_Projectors.Count > 0 ? m_Projectors[m_Projectors.Count - 1] : null; } }

        public void Initialize(DS_Decals decals)
        {
            m_Decals = decals;
            m_Projectors.Clear();
        }

        public void AddProjector(DecalProjector projector)
        {
            m_Projectors.Add(projector);
        }

        public void Add(Mesh mesh, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
        {
            ActiveProjector?.m_Sources.Add((mesh, worldToMeshMatrix, meshToWorldMatrix));
        }

        public void OffsetActiveProjectorVertices()
        {
            var active = ActiveProjector;
            if (active != null) active.m_Offset = true;
        }

        public void RemoveProjector(DecalProjector projector)
        {
            m_Projectors.Remove(projector);
        }

        public void ClearAll()
        {
            m_Projectors.Clear();
        }
    }

    public class DecalsMeshCutter
    {
        /// <summary>
        /// The package's cutter clips the active projector's triangles against its planes; this
        /// stub only flags that projector, as OffsetActiveProjectorVertices does for the vertex
        /// offset.
        /// </summary>
        public void CutDecalsPlanes(DecalsMesh decalsMesh)
        {
            var active = decalsMesh.ActiveProjector;
            if (active != null) active.m_Cut = true;
        }
    }
}
