// Stand-in for Sycoforge's Easy Decal (ch.sycoforge.Decal.EasyDecal): a decal component that keeps its material; nothing draws.
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public class EasyDecal : MonoBehaviour
    {
        public Material DecalMaterial;
    }
}
