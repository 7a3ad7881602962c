// Stand-in for Unity's UnityEngine.Rigidbody (with ForceMode, RigidbodyConstraints, RigidbodyInterpolation): velocity and forces integrated each fixed step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    /// <summary>
    /// Unity's enum also has Extrapolate; this stub has only None and Interpolate.
    /// </summary>
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        const float SleepEnergy = 0.005f;
        const int StepsToSleep = 20;
        // Unity's default friction, for a body on the ground.
        const float Friction = 0.6f;

        Vector3 m_Velocity, m_AngularVelocity;
        Vector3 m_LinearAccel, m_LinearDelta, m_AngularAccel, m_AngularDelta;
        bool m_IsKinematic, m_Sleeping, m_UseGravity = true;
        RigidbodyConstraints m_Constraints;
        int m_StillSteps;
        float m_Mass = 1f;
        internal Vector3 m_StepImpulse;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; if (value != Vector3.zero) WakeUp(); } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; if (value != Vector3.zero) WakeUp(); } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; if (!value) WakeUp(); } }
        public bool useGravity { get { return m_UseGravity; } set { if (m_UseGravity != value) WakeUp(); m_UseGravity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { if (m_Constraints != value) WakeUp(); m_Constraints = value; } }
        /// <summary>
        /// The value is only stored here, because Integrate moves the transform directly at each
        /// step. In Unity, Interpolate smooths the rendered transform between physics steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }

        /// <summary>
        /// This setter writes the transform at once, while Unity's Rigidbody.position setter moves
        /// the body and updates the transform only after the next physics step.
        /// </summary>
        public Vector3 position { get { return transform.position; } set { transform.position = value; WakeUp(); } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; WakeUp(); } }

        /// <summary>
        /// This stub rotates at once through the rotation setter, while Unity applies MoveRotation
        /// during the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { rotation = rot; }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_LinearAccel += force / m_Mass; break;
                case ForceMode.Acceleration: m_LinearAccel += force; break;
                case ForceMode.Impulse: m_LinearDelta += force / m_Mass; break;
                case ForceMode.VelocityChange: m_LinearDelta += force; break;
            }
            WakeUp();
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

        // Torque acts on a unit inertia per unit of mass.
        void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_AngularAccel += torque / m_Mass; break;
                case ForceMode.Acceleration: m_AngularAccel += torque; break;
                case ForceMode.Impulse: m_AngularDelta += torque / m_Mass; break;
                case ForceMode.VelocityChange: m_AngularDelta += torque; break;
            }
            WakeUp();
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // The push falls off linearly to zero at the radius (a radius of 0 reaches everywhere at full strength).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var from = explosionPosition - Vector3.up * upwardsModifier;
            var offset = transform.position - from;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            var dir = distance > 1e-6f ? offset / distance : Vector3.up;
            AddForce(dir * explosionForce * falloff, mode);
        }

        public void Sleep() { m_Sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; ClearPending(); }
        public bool IsSleeping() { return m_Sleeping; }
        /// <summary>
        /// This is internal here, while Unity's Rigidbody.WakeUp is public.
        /// </summary>
        internal void WakeUp() { m_Sleeping = false; m_StillSteps = 0; }

        void ClearPending() { m_LinearAccel = m_LinearDelta = m_AngularAccel = m_AngularDelta = Vector3.zero; }

        internal bool Simulated { get { return !m_IsKinematic && !m_Sleeping; } }

        internal void Integrate(float dt, Vector3 gravity)
        {
            m_StepImpulse = Vector3.zero;
            if (!Simulated) { ClearPending(); return; }
            var v = m_Velocity + m_LinearDelta + m_LinearAccel * dt;
            if (useGravity) v += gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            var w = m_AngularVelocity + m_AngularDelta + m_AngularAccel * dt;
            w *= Mathf.Clamp01(1f - angularDrag * dt);
            ClearPending();
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            m_Velocity = v;
            m_AngularVelocity = w;
            var t = transform;
            t.position += v * dt;
            float speed = w.magnitude;
            if (speed > 0f) t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
        }

        // Called after the ground stop: a body whose motion energy stays tiny for a while falls asleep, as in Unity.
        internal void CheckSleep()
        {
            if (!Simulated) return;
            float energy = 0.5f * (m_Velocity.sqrMagnitude + m_AngularVelocity.sqrMagnitude);
            if (energy >= SleepEnergy) { m_StillSteps = 0; return; }
            if (++m_StillSteps >= StepsToSleep) Sleep();
        }

        // The ground takes its fall, and by friction at most that share of it from its sideways speed.
        internal void StopFalling()
        {
            if (m_Velocity.y >= 0f) return;
            m_StepImpulse += Vector3.up * (-m_Velocity.y * m_Mass);
            var side = new Vector3(m_Velocity.x, 0f, m_Velocity.z);
            float slow = -m_Velocity.y * Friction;
            m_Velocity = side.magnitude > slow ? side - side.normalized * slow : Vector3.zero;
        }
    }
}
