// Stand-in for the GPU-instancing example's namespace (UnityEngine.V2.InstancingExample): ScentInstanceManager imports it but uses none of its types.
namespace UnityEngine.V2.InstancingExample
{
    // A namespace only exists in a referenced assembly when it holds a type.
    internal static class NamespaceMarker { }
}
