// Stand-in for the parts of Unity's ParticleSystem API around the component: its modules (handles onto the system's settings), Particle, EmitParams, Burst, MinMaxCurve, MinMaxGradient and ParticleSystemRenderer.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem
    {
        /// <summary>
        /// Holds only a min and max constant, picked between at random when they differ; Unity's
        /// version also has curve modes and a mode property, which this one lacks.
        /// </summary>
        public struct MinMaxCurve
        {
            float m_Min, m_Max;

            public MinMaxCurve(float constant) { m_Min = m_Max = constant; }

            public float constant { get { return m_Max; } set { m_Min = m_Max = value; } }

            internal float Pick() { return m_Min == m_Max ? m_Max : Random.Range(m_Min, m_Max); }
            internal void Scale(float multiplier)
            {
                if (m_Max == 0f) { m_Min = m_Max = multiplier; return; }
                float k = multiplier / m_Max;
                m_Min *= k;
                m_Max = multiplier;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Holds a single color only; Unity's version also offers two-color and gradient modes.
        /// </summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>
        /// Carries only a time and a min/max count; Unity's Burst also has cycleCount,
        /// repeatInterval and probability, which this one lacks.
        /// </summary>
        public struct Burst
        {
            // For the host's scene builders and the tests: a burst of minCount..maxCount particles at the given time of each cycle.
            public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }

            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        /// <summary>
        /// Only these few particle fields exist here; Unity's Particle also has size, rotation and
        /// other properties.
        /// </summary>
        public struct Particle
        {
            internal uint m_Id;
            internal float m_Size;

            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public Color32 startColor { get; set; }
            public uint randomSeed { get; set; }
        }

        // Each value the game sets overrides the system's own for the particles emitted with these parameters.
        public struct EmitParams
        {
            internal Vector3 m_Position, m_Velocity, m_StartSize3D, m_Rotation3D, m_AngularVelocity3D, m_AxisOfRotation;
            internal float m_StartLifetime, m_StartSize, m_Rotation, m_AngularVelocity;
            internal Color32 m_StartColor;
            internal uint m_RandomSeed;
            internal bool m_PositionSet, m_VelocitySet, m_StartLifetimeSet, m_StartSizeSet, m_StartColorSet, m_RandomSeedSet;

            public Vector3 position { get { return m_Position; } set { m_Position = value; m_PositionSet = true; } }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_VelocitySet = true; } }
            public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; m_StartLifetimeSet = true; } }
            public float startSize { get { return m_StartSize; } set { m_StartSize = value; m_StartSizeSet = true; } }
            public Vector3 startSize3D { get { return m_StartSize3D; } set { m_StartSize3D = value; } }
            public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; m_StartColorSet = true; } }
            public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; m_RandomSeedSet = true; } }
            public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
            public Vector3 rotation3D { get { return m_Rotation3D; } set { m_Rotation3D = value; } }
            public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
            public Vector3 angularVelocity3D { get { return m_AngularVelocity3D; } set { m_AngularVelocity3D = value; } }
            public Vector3 axisOfRotation { get { return m_AxisOfRotation; } set { m_AxisOfRotation = value; } }
            // The emitter's shape has no extent here, so a particle starts at the position given.
            public bool applyShapeToPosition { get; set; }

            public void ResetStartLifetime() { m_StartLifetimeSet = false; m_StartLifetime = 0f; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
            public bool prewarm { get { return m_PS.m_Prewarm; } set { m_PS.m_Prewarm = value; } }
            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public MinMaxCurve startLifetime { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value; } }
            public float startLifetimeMultiplier { get { return m_PS.m_StartLifetime.constant; } set { m_PS.m_StartLifetime.Scale(value); } }
            public MinMaxGradient startColor { get { return m_PS.m_StartColor; } set { m_PS.m_StartColor = value; } }
            public int maxParticles { get { return m_PS.m_MaxParticles; } set { m_PS.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_PS.m_RateOverTime; } set { m_PS.m_RateOverTime = value; } }
            public int burstCount { get { return m_PS.m_Bursts.Length; } }
            public int GetBursts(Burst[] bursts)
            {
                int n = Mathf.Min(bursts.Length, m_PS.m_Bursts.Length);
                for (int i = 0; i < n; i++) bursts[i] = m_PS.m_Bursts[i];
                return n;
            }
            public void SetBursts(Burst[] bursts) { m_PS.m_Bursts = (Burst[])bursts.Clone(); System.Array.Sort(m_PS.m_Bursts, (a, b) => a.time.CompareTo(b.time)); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }

            public MeshRenderer meshRenderer { get { return m_PS.m_ShapeMeshRenderer; } set { m_PS.m_ShapeMeshRenderer = value; } }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem m_PS;
            internal TriggerModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_TriggerEnabled; } set { m_PS.m_TriggerEnabled = value; } }
            public void SetCollider(int index, Component collider)
            {
                var list = m_PS.m_TriggerColliders;
                while (list.Count <= index) list.Add(null);
                list[index] = collider;
            }
        }

        // Unity keeps these settings in the scene; the host's scene builders and the tests set them.
        public struct CollisionModule
        {
            readonly ParticleSystem m_PS;
            internal CollisionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_CollisionEnabled; } set { m_PS.m_CollisionEnabled = value; } }
            public bool sendCollisionMessages { get { return m_PS.m_SendCollisionMessages; } set { m_PS.m_SendCollisionMessages = value; } }
        }

        /// <summary>
        /// Empty here: none of the trail settings that Unity's TrailModule exposes exist in this
        /// stub.
        /// </summary>
        public struct TrailModule { }
    }

    /// <summary>
    /// Adds only the trail material over Renderer; Unity's ParticleSystemRenderer has many more
    /// settings, such as render mode.
    /// </summary>
    public class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial { get; set; }
    }
}
