// Stand-in for Sycoforge's Easy Decal (ch.sycoforge.Decal.EasyDecal): a decal component that keeps its material; nothing draws.
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public class EasyDecal : MonoBehaviour
    {
        public Material DecalMaterial;
    }
}

// The game's files also import the capitalised spelling Ch.Sycoforge.Decal; they use no type from it.
namespace Ch.Sycoforge.Decal
{
    // A namespace only exists in a referenced assembly when it holds a type.
    internal static class NamespaceMarker { }
}
