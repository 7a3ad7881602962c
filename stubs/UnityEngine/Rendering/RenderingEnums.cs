// Stand-in for the blend and cull settings of Unity's UnityEngine.Rendering that the game writes into a material.
namespace UnityEngine.Rendering
{
    public enum BlendMode { SrcAlpha = 5, OneMinusSrcAlpha = 10 }

    public enum CullMode { Off = 0 }
}
