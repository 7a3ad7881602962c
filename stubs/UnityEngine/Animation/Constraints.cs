// Stand-in for Unity's UnityEngine.Animations constraints (ParentConstraint, PositionConstraint, AimConstraint): an active constraint moves its object after its sources every frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }

    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }

    // What the three constraints share: the source list and the weighted averages of the sources.
    internal static class ConstraintMath
    {
        public static void Set(List<ConstraintSource> sources, int index, ConstraintSource source)
        {
            if (index < 0 || index >= sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
            sources[index] = source;
        }

        public static bool Average(List<ConstraintSource> sources, Func<int, Vector3> position, Func<int, Quaternion> rotation, out Vector3 avgPosition, out Quaternion avgRotation)
        {
            avgPosition = Vector3.zero;
            avgRotation = Quaternion.identity;
            float total = 0f;
            for (int i = 0; i < sources.Count; i++)
            {
                var s = sources[i];
                if (s.sourceTransform == null || s.weight <= 0f) continue;
                total += s.weight;
                avgPosition += position(i) * s.weight;
                avgRotation = total == s.weight ? rotation(i) : Quaternion.Slerp(avgRotation, rotation(i), s.weight / total);
            }
            if (total <= 0f) return false;
            avgPosition /= total;
            return true;
        }

        public static float Pick(Axis axes, Axis axis, float rest, float target, float weight, bool angle)
        {
            if ((axes & axis) == 0) return rest;
            return angle ? Mathf.LerpAngle(rest, target, weight) : Mathf.Lerp(rest, target, weight);
        }
    }

    public class ParentConstraint : Behaviour
    {
        List<ConstraintSource> m_Sources = new List<ConstraintSource>();
        List<Vector3> m_TranslationOffsets = new List<Vector3>();
        List<Vector3> m_RotationOffsets = new List<Vector3>();

        public bool constraintActive { get; set; }
        public float weight { get; set; } = 1f;
        public Vector3 translationAtRest { get; set; }
        public Vector3 rotationAtRest { get; set; }
        public Axis translationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;
        public Axis rotationAxis { get; set; } = Axis.X | Axis.Y | Axis.Z;
        public int sourceCount { get { return m_Sources.Count; } }

        public int AddSource(ConstraintSource source)
        {
            m_Sources.Add(source);
            m_TranslationOffsets.Add(Vector3.zero);
            m_RotationOffsets.Add(Vector3.zero);
            return m_Sources.Count - 1;
        }
        public void RemoveSource(int index)
        {
            if (index < 0 || index >= m_Sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
            m_Sources.RemoveAt(index);
            m_TranslationOffsets.RemoveAt(index);
            m_RotationOffsets.RemoveAt(index);
        }
        public void SetSource(int index, ConstraintSource source) { ConstraintMath.Set(m_Sources, index, source); }
        public void SetSources(List<ConstraintSource> sources)
        {
            m_Sources = new List<ConstraintSource>(sources);
            while (m_TranslationOffsets.Count < m_Sources.Count) { m_TranslationOffsets.Add(Vector3.zero); m_RotationOffsets.Add(Vector3.zero); }
            if (m_TranslationOffsets.Count > m_Sources.Count)
            {
                m_TranslationOffsets.RemoveRange(m_Sources.Count, m_TranslationOffsets.Count - m_Sources.Count);
                m_RotationOffsets.RemoveRange(m_Sources.Count, m_RotationOffsets.Count - m_Sources.Count);
            }
        }
        public void SetTranslationOffset(int index, Vector3 value)
        {
            if (index < 0 || index >= m_Sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
            m_TranslationOffsets[index] = value;
        }
        public void SetRotationOffset(int index, Vector3 value)
        {
            if (index < 0 || index >= m_Sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
            m_RotationOffsets[index] = value;
        }

        // The object follows its sources as if it were their child, offsets given in each source's space;
        // the weight blends from the rest values, and axes left out keep their rest values.
        void LateUpdate()
        {
            if (!constraintActive) return;
            if (!ConstraintMath.Average(m_Sources,
                i => m_Sources[i].sourceTransform.position + m_Sources[i].sourceTransform.rotation * m_TranslationOffsets[i],
                i => m_Sources[i].sourceTransform.rotation * Quaternion.Euler(m_RotationOffsets[i]),
                out var pos, out var rot)) { pos = translationAtRest; rot = Quaternion.Euler(rotationAtRest); }
            // The rest values are taken as a world position and rotation here, while in Unity
            // translationAtRest and rotationAtRest are in the object's local space.
            var t = translationAtRest;
            transform.position = new Vector3(
                ConstraintMath.Pick(translationAxis, Axis.X, t.x, pos.x, weight, false),
                ConstraintMath.Pick(translationAxis, Axis.Y, t.y, pos.y, weight, false),
                ConstraintMath.Pick(translationAxis, Axis.Z, t.z, pos.z, weight, false));
            var r = rotationAtRest;
            var e = rot.eulerAngles;
            transform.rotation = Quaternion.Euler(
                ConstraintMath.Pick(rotationAxis, Axis.X, r.x, e.x, weight, true),
                ConstraintMath.Pick(rotationAxis, Axis.Y, r.y, e.y, weight, true),
                ConstraintMath.Pick(rotationAxis, Axis.Z, r.z, e.z, weight, true));
        }
    }

    public class PositionConstraint : Behaviour
    {
        List<ConstraintSource> m_Sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }

        public void SetSource(int index, ConstraintSource source) { ConstraintMath.Set(m_Sources, index, source); }

        // For the host's scene builders and the tests (Unity keeps the sources in the scene file).
        public int AddSource(ConstraintSource source) { m_Sources.Add(source); return m_Sources.Count - 1; }

        // Puts the object at the weighted average of its sources.
        void LateUpdate()
        {
            // Weight, offset and axis locks are left out here, so the object lands exactly on the
            // average, while Unity's PositionConstraint also applies its weight, translationOffset
            // and translationAxis.
            if (constraintActive && ConstraintMath.Average(m_Sources, i => m_Sources[i].sourceTransform.position, i => Quaternion.identity, out var pos, out _))
                transform.position = pos;
        }
    }

    public class AimConstraint : Behaviour
    {
        List<ConstraintSource> m_Sources = new List<ConstraintSource>();

        public bool constraintActive { get; set; }

        public void SetSource(int index, ConstraintSource source) { ConstraintMath.Set(m_Sources, index, source); }

        // For the host's scene builders and the tests (Unity keeps the sources in the scene file).
        public int AddSource(ConstraintSource source) { m_Sources.Add(source); return m_Sources.Count - 1; }

        // Turns the object's forward axis toward the weighted average of its sources, world up kept up.
        void LateUpdate()
        {
            // The aim axis is fixed to forward and the up to world up, with no weight or offset,
            // while Unity's AimConstraint lets aimVector, upVector, worldUpType and weight change
            // these.
            if (!constraintActive || !ConstraintMath.Average(m_Sources, i => m_Sources[i].sourceTransform.position, i => Quaternion.identity, out var target, out _)) return;
            var dir = target - transform.position;
            if (dir.sqrMagnitude > 1e-10f) transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
