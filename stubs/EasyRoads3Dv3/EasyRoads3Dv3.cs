// Stand-in for the EasyRoads3D v3 package's namespace (EasyRoads3Dv3): the game's files import it but use none of its types.
namespace EasyRoads3Dv3
{
    // A namespace only exists in a referenced assembly when it holds a type.
    internal static class NamespaceMarker { }
}
