// Stand-in for Unity's UnityEngine.AI.OffMeshLink and NavMeshObstacle and the NavMeshComponents NavMeshLink: links an agent may cross on its way.
namespace UnityEngine.AI
{
    public sealed class OffMeshLink : Behaviour
    {
        public int area { get; set; }
        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }

        void OnEnable() { if (!NavMesh.s_Links.Contains(this)) NavMesh.s_Links.Add(this); }
        void OnDisable() { NavMesh.s_Links.Remove(this); }
    }

    public class NavMeshLink : MonoBehaviour
    {
        // Local end points (position and rotation of the transform apply, not its scale).
        public Vector3 startPoint { get; set; } = new Vector3(0f, 0f, -2.5f);
        public Vector3 endPoint { get; set; } = new Vector3(0f, 0f, 2.5f);
        public int area { get; set; }

        void OnEnable() { if (!NavMesh.s_Links.Contains(this)) NavMesh.s_Links.Add(this); }
        void OnDisable() { NavMesh.s_Links.Remove(this); }
    }

    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
