// Stand-in for Unity's texture assets (Texture, Texture2D, Texture3D, RenderTexture) and Sprite: named assets, no pixels are drawn.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Texture3D : Texture { }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }
}
