// Stand-in for Unity's Sprite, Texture2D, TextureFormat, Font, Material, Shader and GUI (state only; nothing is drawn).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;
        private readonly int width;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public void Apply()
        {
        }
    }

    public class Shader : Object
    {
        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            // Any name gives a new shader here; Unity returns null for a shader it cannot find.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public Color color { get; set; } = Color.white;
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture2D image)
        {
        }
    }
}
