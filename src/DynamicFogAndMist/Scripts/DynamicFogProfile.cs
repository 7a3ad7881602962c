/*
 * Lists eight preset values, Clear through SandStorm, plus a final Custom entry.
 */
namespace DynamicFogAndMist
{
    public enum FOG_PRESET
    {
        Clear,
        Mist,
        WindyMist,
        GroundFog,
        Fog,
        HeavyFog,
        SandStorm,
        Custom
    }
}
