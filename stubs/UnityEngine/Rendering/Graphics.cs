// Stand-in for Unity's UnityEngine.Graphics: a blit draws nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat) { }
    }
}
