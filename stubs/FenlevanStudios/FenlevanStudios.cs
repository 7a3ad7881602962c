// Stand-in for the FenlevanStudios package's namespace: the game's files import it but use none of its types.
namespace FenlevanStudios
{
    // A namespace only exists in a referenced assembly when it holds a type.
    internal static class NamespaceMarker { }
}
