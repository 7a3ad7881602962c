// Stand-in for Unity's UnityEngine.AI.NavMeshAgent and OffMeshLinkData: walks a straight path toward its destination each frame and crosses links on its way.
namespace UnityEngine.AI
{
    public enum OffMeshLinkType { LinkTypeManual = 0, LinkTypeJumpAcross = 2 }

    public struct OffMeshLinkData
    {
        internal bool m_Valid;
        internal Vector3 m_StartPos, m_EndPos;
        internal OffMeshLink m_OffMeshLink;
        internal OffMeshLinkType m_LinkType;

        public bool valid { get { return m_Valid; } }
        public Vector3 startPos { get { return m_StartPos; } }
        public Vector3 endPos { get { return m_EndPos; } }
        public OffMeshLink offMeshLink { get { return m_OffMeshLink; } }
        public OffMeshLinkType linkType { get { return m_LinkType; } }
    }

    public class NavMeshAgent : Behaviour
    {
        // How near an agent must pass a link's end to take it.
        const float k_LinkReach = 0.5f;

        Vector3 m_Position, m_Destination, m_Velocity;
        Vector3[] m_Corners = new Vector3[0];
        int m_NextCorner;
        bool m_HasPath;
        Behaviour m_LinkOwner;
        OffMeshLinkData m_LinkData;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public bool isStopped { get; set; }

        // An agent off the navmesh (a disabled one) has no destination: it reads as infinitely far, as in Unity; one with no path reads its own position.
        public Vector3 destination { get { return isOnNavMesh ? (m_HasPath ? m_Destination : m_Position) : Vector3.one * Mathf.Infinity; } set { SetDestination(value); } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 nextPosition
        {
            get { return m_Position; }
            set { m_Position = value; if (updatePosition) transform.position = value; }
        }
        /// <summary>
        /// Any enabled agent counts as on the navmesh here, wherever it stands, while Unity's
        /// isOnNavMesh is false for an agent that has not been placed on a navmesh.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        /// <summary>
        /// A path is made at once here, so this is always false, while in Unity it stays true for a
        /// while after SetDestination as the path is computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        public Vector3 pathEndPosition { get { return m_HasPath && m_Corners.Length > 0 ? m_Corners[m_Corners.Length - 1] : m_Position; } }
        public bool isOnOffMeshLink { get { return isActiveAndEnabled && m_LinkOwner != null; } }
        public OffMeshLinkData currentOffMeshLinkData { get { return m_LinkOwner != null ? m_LinkData : new OffMeshLinkData(); } }
        public Object navMeshOwner { get { return m_LinkOwner; } }

        public float remainingDistance
        {
            get
            {
                if (!m_HasPath) return 0f;
                float d = 0f;
                Vector3 p = m_Position;
                for (int i = m_NextCorner; i < m_Corners.Length; i++) { d += Vector3.Distance(p, m_Corners[i]); p = m_Corners[i]; }
                return d;
            }
        }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (!m_HasPath) return p;
                var corners = new Vector3[m_Corners.Length - m_NextCorner + 1];
                corners[0] = m_Position;
                for (int i = m_NextCorner; i < m_Corners.Length; i++) corners[i - m_NextCorner + 1] = m_Corners[i];
                p.m_Corners = corners;
                p.m_Status = NavMeshPathStatus.PathComplete;
                return p;
            }
            set
            {
                m_Corners = (Vector3[])value.m_Corners.Clone();
                m_HasPath = m_Corners.Length > 0;
                m_NextCorner = m_Corners.Length > 1 ? 1 : 0;
                if (m_HasPath) m_Destination = m_Corners[m_Corners.Length - 1];
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Destination = target;
            Replan();
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Corners = new Vector3[0];
            m_NextCorner = 0;
            m_Velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            LeaveLink();
            Place(newPosition);
            if (m_HasPath) Replan();
            // Warp always succeeds here, while Unity's Warp returns false when no navmesh lies
            // near the given position.
            return true;
        }

        public void CompleteOffMeshLink()
        {
            if (m_LinkOwner == null) return;
            Vector3 end = m_LinkData.endPos;
            LeaveLink();
            Place(end);
            if (m_HasPath) Replan();
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(m_Position, targetPosition, areaMask, path);
        }

        // Follows the current path up to maxDistance; true when the path ends (or the area is not allowed) before that.
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            // Every point of a path counts as area 0 here, so only bit 0 of areaMask matters,
            // while Unity reads the areas the path actually crosses.
            Vector3 p = m_Position;
            if ((areaMask & 1) != 0 && m_HasPath)
            {
                float left = maxDistance;
                for (int i = m_NextCorner; i < m_Corners.Length; i++)
                {
                    float d = Vector3.Distance(p, m_Corners[i]);
                    if (d >= left)
                    {
                        p += (m_Corners[i] - p) / d * left;
                        hit = new NavMeshHit { position = p, mask = 1, hit = true };
                        return false;
                    }
                    left -= d;
                    p = m_Corners[i];
                }
            }
            hit = new NavMeshHit { position = p, mask = 1, hit = true };
            return true;
        }

        void Awake()
        {
            m_Position = transform.position;
            m_Destination = m_Position;
        }

        void OnEnable()
        {
            m_Position = transform.position;
            if (m_HasPath) Replan();
        }

        // A disabled agent loses its path, as in Unity: enabled again, it stands until it is given a destination.
        void OnDisable()
        {
            LeaveLink();
            ResetPath();
        }

        void Update()
        {
            float dt = Time.deltaTime;
            if (updatePosition) m_Position = transform.position;
            Vector3 before = m_Position;
            if (!isStopped && m_LinkOwner != null)
            {
                if (autoTraverseOffMeshLink)
                {
                    Vector3 toEnd = m_LinkData.endPos - m_Position;
                    float step = speed * dt;
                    if (toEnd.magnitude <= step) m_Position = m_LinkData.endPos;
                    else m_Position += toEnd.normalized * step;
                    if (m_Position == m_LinkData.endPos) { LeaveLink(); if (m_HasPath) Replan(); }
                }
            }
            else if (!isStopped && m_HasPath)
            {
                // The agent moves at full speed from its first frame because acceleration is never
                // read here, while Unity's agent speeds up and slows down by it.
                Walk(Mathf.Min(speed * dt, remainingDistance - stoppingDistance));
                TryEnterLink();
            }
            m_Velocity = dt > 0f ? (m_Position - before) / dt : Vector3.zero;
            if (updatePosition) transform.position = m_Position;
            Vector3 flat = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }

        void Walk(float move)
        {
            while (move > 0f && m_NextCorner < m_Corners.Length)
            {
                Vector3 to = m_Corners[m_NextCorner] - m_Position;
                float d = to.magnitude;
                if (d <= move) { m_Position = m_Corners[m_NextCorner]; m_NextCorner++; move -= d; }
                else { m_Position += to / d * move; move = 0f; }
            }
        }

        // Takes a link when the agent passes one of its ends and the other end lies nearer the destination.
        void TryEnterLink()
        {
            float here = Vector3.Distance(m_Position, m_Destination);
            foreach (var (link, a, b, area) in NavMesh.ActiveLinks())
            {
                if ((areaMask & (1 << area)) == 0) continue;
                for (int side = 0; side < 2; side++)
                {
                    Vector3 from = side == 0 ? a : b, to = side == 0 ? b : a;
                    if (Vector3.Distance(m_Position, from) > k_LinkReach || Vector3.Distance(to, m_Destination) >= here - k_LinkReach) continue;
                    m_LinkOwner = link;
                    m_LinkData = new OffMeshLinkData { m_Valid = true, m_StartPos = from, m_EndPos = to, m_OffMeshLink = link as OffMeshLink, m_LinkType = OffMeshLinkType.LinkTypeManual };
                    return;
                }
            }
        }

        void Replan()
        {
            // The path is a straight line to the destination, through anything in the way, while
            // Unity's agent plans a path around the navmesh's walls and obstacles.
            m_Corners = new[] { m_Position, m_Destination };
            m_NextCorner = 1;
            m_HasPath = true;
        }

        void Place(Vector3 p)
        {
            m_Position = p;
            transform.position = p;
        }

        void LeaveLink()
        {
            m_LinkOwner = null;
            m_LinkData = new OffMeshLinkData();
        }
    }
}
