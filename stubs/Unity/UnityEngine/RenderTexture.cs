// Stand-in for Unity (UnityEngine.Texture, Texture2D, RenderTexture): images as sizes and pixels; nothing is drawn.
namespace UnityEngine
{
    public partial class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public partial class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        /// <summary>Frees the picture on the graphics card; there is none.</summary>
        public void Release() { }
    }
}
