// Stand-in for Unity's UnityEngine.Renderer, MeshRenderer and SkinnedMeshRenderer: they keep their materials and state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        // A slot is "owned" once this renderer made (or was given) its own instance through material/materials.
        bool[] m_Owned = new bool[0];
        MaterialPropertyBlock m_PropertyBlock;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot(0, value, false); }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { SetAll(value, false); }
        }
        public Material material
        {
            get { return m_Materials.Length > 0 ? Own(0) : null; }
            set { SetSlot(0, value, true); }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set { SetAll(value, true); }
        }

        // World-space box around the renderer's mesh; a renderer without a mesh has an empty box at its position.
        public Bounds bounds
        {
            get
            {
                var mesh = RenderedMesh();
                if (mesh == null || mesh.m_Vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var m = transform.localToWorldMatrix;
                Vector3 min = m.MultiplyPoint3x4(mesh.m_Vertices[0]), max = min;
                foreach (var v in mesh.m_Vertices)
                {
                    var w = m.MultiplyPoint3x4(v);
                    min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                    max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (m_PropertyBlock == null) m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }

        internal virtual Mesh RenderedMesh() { return null; }

        Material Own(int i)
        {
            if (!m_Owned[i] && m_Materials[i] != null)
            {
                var instance = Instantiate(m_Materials[i]);
                instance.name = m_Materials[i].name + " (Instance)";
                m_Materials[i] = instance;
            }
            m_Owned[i] = true;
            return m_Materials[i];
        }

        void SetSlot(int i, Material value, bool owned)
        {
            if (m_Materials.Length <= i)
            {
                System.Array.Resize(ref m_Materials, i + 1);
                System.Array.Resize(ref m_Owned, i + 1);
            }
            m_Materials[i] = value;
            m_Owned[i] = owned;
        }

        void SetAll(Material[] value, bool owned)
        {
            m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
            m_Owned = new bool[m_Materials.Length];
            for (int i = 0; i < m_Owned.Length; i++) m_Owned[i] = owned;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh RenderedMesh()
        {
            var filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// The box is built from the unskinned vertices of sharedMesh, while Unity's skinned
        /// renderer reports bounds for its animated pose.
        /// </summary>
        internal override Mesh RenderedMesh() { return sharedMesh; }
    }
}
