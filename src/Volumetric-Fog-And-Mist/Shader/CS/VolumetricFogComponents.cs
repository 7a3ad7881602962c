/*
 * Groups the fog system's option enums, a color-and-density value struct and an internal interface
 * for render components. Each enum numbers its members implicitly from zero except the area
 * topology, which sets its own values.
 */
using UnityEngine;

namespace VolumetricFogAndMist
{
    /// <summary>
    /// Both fields are value types, so assigning this struct copies the color and density rather
    /// than sharing them.
    /// </summary>
    public struct FOG_TEMPORARY_PROPERTIES
    {
        public Color color;
        public float density;
    }


    public enum COMPUTE_DEPTH_SCOPE
    {
        OnlyTreeBillboards,
        EverythingInLayer,
        TreeBillboardsAndTransparentObjects
    }

    public enum SPSR_BEHAVIOUR
    {
        AutoDetectInEditor,
        ForcedOn,
        ForcedOff
    }

    public enum TRANSPARENT_MODE
    {
        None, Blend
    }

    public enum FOG_VISIBILITY_SCOPE
    {
        Global,
        Volume
    }

    public enum FOG_AREA_SORTING_MODE
    {
        DistanceToCamera, Altitude, Fixed
    }

    public enum FOG_AREA_TOPOLOGY
    {
        /// <summary>
        /// With explicit values 1 and 2, a default-initialized field of this type holds 0, which
        /// matches neither member, and integer casts map 1 to Sphere and 2 to Box.
        /// </summary>
        Sphere = 1, Box = 2
    }

    public enum FOG_AREA_FOLLOW_MODE
    {
        FullXYZ, RestrictToXZPlane
    }

    public enum FOG_VOID_TOPOLOGY
    {
        Sphere, Box
    }

    public enum LIGHTING_MODEL
    {
        Classic, Natural, SingleLight
    }

    public enum MASK_TEXTURE_BRUSH_MODE
    {
        AddFog, RemoveFog
    }

    /// <summary>
    /// Implementers must expose a settable fog reference and a DestroySelf method, and being
    /// internal, the interface is visible only inside this assembly.
    /// </summary>
    interface IVolumetricFogRenderComponent
    {
        VolumetricFog fog { get; set; }

        void DestroySelf();
    }


    public enum SUN_SHADOWS_BAKE_MODE
    {
        Realtime, Discrete
    }
}
