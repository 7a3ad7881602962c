// Stand-in for the NavMeshComponents NavMeshSurface and Unity's NavMeshData: building yields a data object (the stand-in's world is walkable everywhere).
namespace UnityEngine.AI
{
    public sealed class NavMeshData : Object
    {
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }

        public void BuildNavMesh()
        {
            // Bakes no geometry and registers no data, unlike the real surface.
            navMeshData = new NavMeshData { name = gameObject.name };
        }
    }
}
