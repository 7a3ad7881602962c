// Stand-in for Cinemachine's CinemachineCore, ICinemachineCamera, CameraState, LensSettings and SaveDuringPlay: the registry of enabled virtual cameras and the state they hand to the brain.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public static class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }

        // Enabled virtual cameras, oldest enable first.
        static readonly List<CinemachineVirtualCameraBase> s_Enabled = new List<CinemachineVirtualCameraBase>();

        internal static void CameraEnabled(CinemachineVirtualCameraBase vcam)
        {
            s_Enabled.Remove(vcam);
            s_Enabled.Add(vcam);
        }

        internal static void CameraDisabled(CinemachineVirtualCameraBase vcam)
        {
            s_Enabled.Remove(vcam);
        }

        // The live camera: the enabled top-level camera of highest priority; ties go to the most recently enabled.
        internal static CinemachineVirtualCameraBase HighestPriorityCamera()
        {
            s_Enabled.RemoveAll(v => v == null || v.gameObject == null);
            CinemachineVirtualCameraBase best = null;
            foreach (var vcam in s_Enabled)
            {
                if (!vcam.isActiveAndEnabled || vcam.ParentCamera != null) continue;
                if (best == null || vcam.Priority >= best.Priority) best = vcam;
            }
            return best;
        }
    }

    public interface ICinemachineCamera
    {
        string Name { get; }
    }

    /// <summary>
    /// Default here gives 60 degrees, 0.3 and 1000. Cinemachine's LensSettings.Default gives 40
    /// degrees, 0.1 and 5000.
    /// </summary>
    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        // A new camera's lens matches a new Unity camera.
        internal static LensSettings Default { get { return new LensSettings { FieldOfView = 60f, NearClipPlane = 0.3f, FarClipPlane = 1000f }; } }
    }

    public struct CameraState
    {
        public Quaternion RawOrientation;
        public Vector3 PositionCorrection;
        internal Vector3 RawPosition;
        internal Vector3 NoiseAngles;
        internal LensSettings Lens;

        internal Vector3 FinalPosition { get { return RawPosition + PositionCorrection; } }
        internal Quaternion FinalOrientation { get { return RawOrientation * Quaternion.Euler(NoiseAngles) * Quaternion.AngleAxis(Lens.Dutch, Vector3.forward); } }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SaveDuringPlayAttribute : Attribute { }
}
