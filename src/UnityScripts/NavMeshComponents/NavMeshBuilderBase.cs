/*
 * Declares three object collection scopes: All, Volume or Children.
 */
namespace UnityEngine.AI
{
    public enum CollectObjects { All, Volume, Children }
}
