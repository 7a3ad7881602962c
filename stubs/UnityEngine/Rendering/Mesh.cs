// Stand-in for Unity's UnityEngine.Mesh and MeshFilter: a mesh keeps its vertices, a filter keeps its mesh.
namespace UnityEngine
{
    public class Mesh : Object
    {
        internal Vector3[] m_Vertices = new Vector3[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }

        // As in Unity, the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (!m_Owned && m_Mesh != null)
                {
                    var instance = Instantiate(m_Mesh);
                    instance.name = m_Mesh.name + " Instance";
                    m_Mesh = instance;
                }
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
