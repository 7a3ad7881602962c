// Stand-in for the Volumetric Fog & Mist package's VolumetricFog component (VolumetricFogAndMist): named by the package's own render-component interface; nothing draws.
namespace VolumetricFogAndMist
{
    public class VolumetricFog : UnityEngine.MonoBehaviour
    {
    }
}
