// Stand-in for Unity (UnityEngine.Screen, Resolution): a 1920x1080 full-screen display.
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => new() { width = 1920, height = 1080 };
        /// <summary>
        /// A fixed list of three sizes, unlike Unity, which reports the display's supported modes.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, currentResolution };

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
            foreach (var canvas in Object.FindObjectsOfType<Canvas>()) canvas.Fit();
        }
    }

    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
