/*
 * Draws breadcrumbs as projected decals. It listens to TrailManager's breadcrumb events. Each new
 * breadcrumb casts a ray down from its offset location and projects a decal onto the mesh of the
 * collider hit, then rebuilds the shared decal mesh. Each removal event drops the oldest decal.
 * Projectors are kept in creation order, so index 0 is always the oldest, and a size cap evicts
 * from there. Start must have created the decal mesh objects before the first event arrives.
 */
using ch.sycoforge.Decal;
using DecalSystem.Runtime.Scripts.Generic;
using Edelweiss.DecalSystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class TrailDecals : Singleton<TrailDecals>
{
    [SerializeField]
    private DS_Decals m_DecalsPrefab;

    public DS_Decals m_DecalsInstance;

    /// <summary>
    /// Creation order; index 0 is the oldest and the first removed.
    /// </summary>
    public List<DecalProjector> m_DecalProjectors = new List<DecalProjector>();

    DecalsMesh m_DecalsMesh;
    DecalsMeshCutter m_DecalsMeshCutter;

    /// <summary>
    /// Zero or less turns the cap off.
    /// </summary>
    [SerializeField]
    private int m_MaximumNumberOfProjectors = 50;

    /// <summary>
    /// The projector is lifted this far above the hit point.
    /// </summary>
    [SerializeField]
    private float m_DecalProjectorOffset = 0.5f;
    [SerializeField]
    private Vector3 m_DecalProjectorScale = new Vector3(0.20f, 2.0f, 0.2f);
    [SerializeField]
    private float m_MeshOffset = 0.0f;
    [SerializeField]
    private float m_CullingAngle = 80.0f;

    int m_UVRectangleIndex;

    public Vector3 raycastOriginOffest = Vector3.zero;

    /// <summary>
    /// Steps the UV rectangle and wraps to 0 on reaching Length - 1; with 4 rectangles the index
    /// runs 1, 2, 0, 1, and so on.
    /// </summary>
    void NextUVRectangleIndex()
    {
        m_UVRectangleIndex += 1;
        if (m_UVRectangleIndex >= m_DecalsInstance.CurrentUvRectangles.Length - 1)
        {
            m_UVRectangleIndex = 0;
        }
    }

    public void OnEnable()
    {
        TrailManager.newBreadcrumb += addNewDecal;
        TrailManager.removeBreadcrumb += RemoveDecal;
    }
    public void OnDisable()
    {
        // Unsubscribes only while TrailManager.instance exists.
        if (TrailManager.instance != null)
        {
            TrailManager.newBreadcrumb -= addNewDecal;
            TrailManager.removeBreadcrumb -= RemoveDecal;
        }
    }

    private void addNewDecal(Trail identTrail, Breadcrumb newCrumb, float lifeTimeModifier)
    {
        // The offset moves the ray origin relative to the breadcrumb; the breadcrumb's Euler
        // angles become extra projector rotation.
        NewDecal(newCrumb.location + raycastOriginOffest, newCrumb.direction);
    }
    private void RemoveDecal(Trail identTrail, Breadcrumb newCrumb)
    {
        // Ignores which breadcrumb was removed; it always drops the oldest decal and rebuilds the
        // mesh.
        RemoveOldestDecal(true);
    }

    void Start()
    {
        if (m_DecalsInstance == null)
        {
            // Instantiates the prefab only when no instance is assigned in the inspector.
            m_DecalsInstance = Instantiate(m_DecalsPrefab);
        }
        if (m_DecalsInstance == null)
        {
            Debug.LogError("The decals prefab does not contain a DS_Decals instance!");
            return;
        }

        // NewDecal and RemoveOldestDecal depend on these objects existing.
        m_DecalsMesh = new DecalsMesh(m_DecalsInstance);
        m_DecalsMeshCutter = new DecalsMeshCutter();
    }

    // Create a new decal, beam style.
    public virtual void NewDecal(Vector3 position, Vector3 rotation)
    {
        //
        // Cast a ray straight down from the given position
        // to see if we hit something.
        //

        Ray ray = new Ray(position, Vector3.down);
        Debug.DrawRay(ray.origin, ray.direction, Color.green, 5.0f);
        RaycastHit raycastHit;
        // The ray has unlimited length; with no hit, no decal is made.
        if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity))
        {
            // When we already have reached our projector budget/limit, we remove the oldest one.
            //
            if (m_MaximumNumberOfProjectors > 0 && m_DecalProjectors.Count >= m_MaximumNumberOfProjectors)
            {
                // Evicts without rebuilding, since the rebuild below also covers this removal; at
                // 50 projectors, the 51st replaces the first.
                RemoveOldestDecal(false);
            }

            //
            // Create some position and rotation.
            // The position is lifted above the hit point to avoid bad clipping.
            // 
            Vector3 projectorPosition = raycastHit.point - m_DecalProjectorOffset * Vector3.down;
            Quaternion projectorRotation = ProjectorRotationUtility.ProjectorRotation(Vector3.down, Vector3.up);
            // The breadcrumb's angles are added to the downward-facing base rotation.
            projectorRotation.eulerAngles += rotation;
            // 
            // Actually creating the decal projector and adding it to our collection.
            //

            MeshCollider mc = raycastHit.collider.GetComponent<MeshCollider>();
            MeshFilter mf = raycastHit.collider.GetComponent<MeshFilter>();

            // A decal needs a mesh from a MeshCollider, preferred, or else a MeshFilter on the hit
            // object; other colliders get none.
            if (mc != null || mf != null)
            {
                Mesh mesh = null;
                if (mc != null)
                {
                    mesh = mc.sharedMesh;
                }
                else if (mf != null)
                {
                    mesh = mf.sharedMesh;
                }

                if (mesh != null)
                {
                    // Both UV parameters get the same rectangle index.
                    DecalProjector decalProjector = new DecalProjector(projectorPosition, projectorRotation, m_DecalProjectorScale, m_CullingAngle, m_MeshOffset, m_UVRectangleIndex, m_UVRectangleIndex);
                    m_DecalProjectors.Add(decalProjector);
                    m_DecalsMesh.AddProjector(decalProjector);

                    Matrix4x4 toLocalMatrix = raycastHit.collider.transform.worldToLocalMatrix;
                    Matrix4x4 toWorldMatrix = raycastHit.collider.transform.localToWorldMatrix;
                    // Registers the hit object's mesh with its local and world matrices so the
                    // projector can be clipped against it.
                    m_DecalsMesh.Add(mesh, toLocalMatrix, toWorldMatrix);

                    // Cuts the projector geometry, applies the vertex offset, then pushes the
                    // result to the rendered instance; each step uses the previous step's output.
                    m_DecalsMeshCutter.CutDecalsPlanes(m_DecalsMesh);

                    m_DecalsMesh.OffsetActiveProjectorVertices();

                    m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);

                }

                
            }

        }

    }
    public void RemoveOldestDecal(bool updateMesh)
    {
        if (m_DecalProjectors.Count > 0)
        {
            DecalProjector generatedProjector = m_DecalProjectors[0];
            m_DecalProjectors.RemoveAt(0);
            m_DecalsMesh.RemoveProjector(generatedProjector);

            if(updateMesh)
            {
                // Passing false lets a caller that is about to rebuild anyway skip this extra
                // rebuild.
                m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
            }
        }
    }

    public void Clear()
    {
        // Does nothing when there are no projectors; otherwise it empties the mesh, re-initializes
        // it for the instance and redraws.
        if (m_DecalProjectors.Count > 0)
        {
            m_DecalsMesh.ClearAll();
            m_DecalProjectors.Clear();

            m_DecalsMesh.Initialize(m_DecalsInstance);

            if (m_DecalsInstance != null)
            {
                m_DecalsInstance.UpdateDecalsMeshes(m_DecalsMesh);
            }
        }
    }
}
