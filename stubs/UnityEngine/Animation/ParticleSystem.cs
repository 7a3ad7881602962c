// Stand-in for Unity's UnityEngine.ParticleSystem: play state, emission over time and in bursts, particles that move and age, trigger and collision events; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemTriggerEventType { Inside = 0, Outside = 1, Enter = 2, Exit = 3 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem : Behaviour
    {
        // ---- settings (what the modules read and write) ----
        internal bool m_Loop = true;
        internal bool m_Prewarm;
        internal float m_Duration = 5f;
        internal MinMaxCurve m_StartLifetime = 5f;
        internal MinMaxCurve m_StartSpeed = 5f;
        internal MinMaxCurve m_StartSize = 1f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal int m_MaxParticles = 1000;
        internal bool m_PlayOnAwake = true;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_RateOverTime = 10f;
        internal Burst[] m_Bursts = new Burst[0];
        internal bool m_TriggerEnabled;
        internal List<Component> m_TriggerColliders = new List<Component>();
        internal bool m_CollisionEnabled;
        internal bool m_SendCollisionMessages;
        internal MeshRenderer m_ShapeMeshRenderer;

        // ---- run state ----
        List<Particle> m_Particles = new List<Particle>();
        bool m_Playing, m_Paused, m_Emitting;
        float m_Time, m_RateCarry;
        int m_BurstsDone;
        uint m_NextId = 1;
        Dictionary<ParticleSystemTriggerEventType, List<int>> m_TriggerSets = new Dictionary<ParticleSystemTriggerEventType, List<int>>();
        HashSet<uint> m_InsideTrigger = new HashSet<uint>();
        HashSet<(uint, Collider)> m_Touching = new HashSet<(uint, Collider)>();
        List<ParticleCollisionEvent> m_CollisionEvents = new List<ParticleCollisionEvent>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public int particleCount { get { return m_Particles.Count; } }

        // The old (pre-module) properties the game still uses.
        public float emissionRate { get { return m_RateOverTime.constant; } set { m_RateOverTime = value; } }
        public float startSpeed { get { return m_StartSpeed.constant; } set { m_StartSpeed = value; } }
        public float startSize { get { return m_StartSize.constant; } set { m_StartSize = value; } }

        // ---- playing ----
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                if (ps.m_Paused) ps.m_Paused = false;
                if (ps.m_Playing && ps.m_Emitting) continue;
                ps.m_Playing = ps.m_Emitting = true;
                ps.m_Time = ps.m_RateCarry = 0f;
                ps.m_BurstsDone = 0;
            }
        }
        public void Pause() { foreach (var ps in Family(true)) if (ps.m_Playing) ps.m_Paused = true; }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.m_Emitting = false;
                ps.m_Paused = false;
                ps.m_Time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { ps.ClearOwn(); ps.m_Playing = false; }
                else if (ps.m_Particles.Count == 0) ps.m_Playing = false;
            }
        }
        public void Clear() { foreach (var ps in Family(true)) ps.ClearOwn(); }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void ClearOwn()
        {
            m_Particles.Clear();
            m_InsideTrigger.Clear();
            m_Touching.Clear();
        }

        // ---- emitting ----
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) Add(NewParticle(default(EmitParams)));
        }
        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++) Add(NewParticle(emitParams));
        }

        Particle NewParticle(EmitParams e)
        {
            var t = transform;
            float life = e.m_StartLifetimeSet ? e.m_StartLifetime : m_StartLifetime.Pick();
            // Each particle starts at the system's own position and heads along its forward axis,
            // while Unity spreads particles over the shape module's shape, a cone by default.
            var p = new Particle
            {
                m_Id = m_NextId++,
                position = e.m_PositionSet ? e.m_Position : t.position,
                velocity = e.m_VelocitySet ? e.m_Velocity : t.forward * m_StartSpeed.Pick(),
                startLifetime = life,
                remainingLifetime = life,
                startColor = e.m_StartColorSet ? e.m_StartColor : (Color32)m_StartColor.color,
                randomSeed = e.m_RandomSeedSet ? e.m_RandomSeed : (uint)Random.Range(0, int.MaxValue),
            };
            p.m_Size = e.m_StartSizeSet ? e.m_StartSize : m_StartSize.Pick();
            return p;
        }

        void Add(Particle p)
        {
            if (m_Particles.Count >= m_MaxParticles) return;
            m_Particles.Add(p);
            m_Playing = true;
        }

        // ---- reading and writing particles ----
        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, m_Particles.Count);
            for (int i = 0; i < n; i++) particles[i] = m_Particles[i];
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = particles.Take(Mathf.Min(size, particles.Length)).Where(p => p.remainingLifetime > 0f).Take(m_MaxParticles).ToList();
        }

        internal int ReadTrigger(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            particles.Clear();
            if (m_TriggerSets.TryGetValue(type, out var set))
                foreach (int i in set) if (i < m_Particles.Count) particles.Add(m_Particles[i]);
            return particles.Count;
        }
        internal void WriteTrigger(ParticleSystemTriggerEventType type, List<Particle> particles)
        {
            if (!m_TriggerSets.TryGetValue(type, out var set)) return;
            for (int k = 0; k < set.Count && k < particles.Count; k++)
                if (set[k] < m_Particles.Count) m_Particles[set[k]] = particles[k];
        }
        internal int CollisionEventCount { get { return m_CollisionEvents.Count; } }
        internal int ReadCollisions(GameObject go, List<ParticleCollisionEvent> events)
        {
            events.Clear();
            foreach (var e in m_CollisionEvents) if (e.m_Collider.gameObject == go) events.Add(e);
            return events.Count;
        }

        // ---- the frame loop ----
        void OnEnable() { if (m_PlayOnAwake) Play(false); }

        void Update()
        {
            if (!m_Playing || m_Paused) return;
            float dt = Time.deltaTime;
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.remainingLifetime -= dt;
                // Particles fly straight at their start velocity until they die, since no gravity,
                // drag or over-lifetime module changes speed, size or color here.
                p.position += p.velocity * dt;
                if (p.remainingLifetime <= 0f) m_Particles.RemoveAt(i); else m_Particles[i] = p;
            }
            if (m_Emitting) EmitOverTime(dt);
            if (m_TriggerEnabled && m_TriggerColliders.Count > 0) CheckTriggers();
            if (m_CollisionEnabled) CheckCollisions();
            if (!m_Emitting && m_Particles.Count == 0) m_Playing = false;
        }

        void EmitOverTime(float dt)
        {
            m_Time += dt;
            if (m_EmissionEnabled)
            {
                m_RateCarry += m_RateOverTime.Pick() * dt;
                int n = Mathf.FloorToInt(m_RateCarry);
                m_RateCarry -= n;
                Emit(n);
                while (m_BurstsDone < m_Bursts.Length && m_Bursts[m_BurstsDone].time <= m_Time)
                {
                    var b = m_Bursts[m_BurstsDone++];
                    Emit(Random.Range(b.minCount, b.maxCount + 1));
                }
            }
            if (m_Time < m_Duration) return;
            if (m_Loop) { m_Time -= m_Duration; m_BurstsDone = 0; }
            else m_Emitting = false;
        }

        // Sorts the particles by the trigger colliders they overlap, then tells the object's scripts.
        void CheckTriggers()
        {
            m_TriggerSets.Clear();
            foreach (ParticleSystemTriggerEventType type in System.Enum.GetValues(typeof(ParticleSystemTriggerEventType))) m_TriggerSets[type] = new List<int>();
            var inside = new HashSet<uint>();
            for (int i = 0; i < m_Particles.Count; i++)
            {
                var p = m_Particles[i];
                var hits = Physics.OverlapSphere(p.position, p.m_Size * 0.5f);
                bool isIn = hits.Any(h => m_TriggerColliders.Contains(h));
                bool wasIn = m_InsideTrigger.Contains(p.m_Id);
                m_TriggerSets[isIn ? ParticleSystemTriggerEventType.Inside : ParticleSystemTriggerEventType.Outside].Add(i);
                if (isIn && !wasIn) m_TriggerSets[ParticleSystemTriggerEventType.Enter].Add(i);
                if (!isIn && wasIn) m_TriggerSets[ParticleSystemTriggerEventType.Exit].Add(i);
                if (isIn) inside.Add(p.m_Id);
            }
            m_InsideTrigger = inside;
            if (m_TriggerSets[ParticleSystemTriggerEventType.Inside].Count + m_TriggerSets[ParticleSystemTriggerEventType.Exit].Count > 0)
                gameObject.SendMessage("OnParticleTrigger", SendMessageOptions.DontRequireReceiver);
        }

        // A particle that comes to overlap a solid collider makes one collision event; the scripts on both sides are told.
        void CheckCollisions()
        {
            m_CollisionEvents.Clear();
            var touching = new HashSet<(uint, Collider)>();
            foreach (var p in m_Particles)
            {
                foreach (var c in Physics.OverlapSphere(p.position, p.m_Size * 0.5f))
                {
                    if (c.isTrigger) continue;
                    touching.Add((p.m_Id, c));
                    if (m_Touching.Contains((p.m_Id, c))) continue;
                    // The particle itself goes on unchanged here, while in Unity the collision
                    // module also bounces it off the collider.
                    m_CollisionEvents.Add(new ParticleCollisionEvent { m_Collider = c, m_Velocity = p.velocity });
                }
            }
            m_Touching = touching;
            if (!m_SendCollisionMessages) return;
            foreach (var go in m_CollisionEvents.Select(e => e.m_Collider.gameObject).Distinct().ToList())
            {
                if (!go) continue;
                go.SendMessage("OnParticleCollision", gameObject, SendMessageOptions.DontRequireReceiver);
                gameObject.SendMessage("OnParticleCollision", go, SendMessageOptions.DontRequireReceiver);
            }
        }

        internal override Object CloneInternal(Transform parent, Dictionary<object, object> map)
        {
            var copy = (ParticleSystem)base.CloneInternal(parent, map);
            copy.m_Particles = new List<Particle>();
            copy.m_Playing = copy.m_Paused = copy.m_Emitting = false;
            copy.m_TriggerSets = new Dictionary<ParticleSystemTriggerEventType, List<int>>();
            copy.m_InsideTrigger = new HashSet<uint>();
            copy.m_Touching = new HashSet<(uint, Collider)>();
            copy.m_CollisionEvents = new List<ParticleCollisionEvent>();
            return copy;
        }
    }

    public struct ParticleCollisionEvent
    {
        internal Collider m_Collider;
        internal Vector3 m_Velocity;

        public Vector3 velocity { get { return m_Velocity; } }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) { return ps.CollisionEventCount; }
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents) { return ps.ReadCollisions(go, collisionEvents); }
        public static int GetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) { return ps.ReadTrigger(type, particles); }
        public static void SetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) { ps.WriteTrigger(type, particles); }
    }
}
