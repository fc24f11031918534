// Stand-in for Unity (UnityEngine.Time): game time advanced by the player loop, a fixed step a frame.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float deltaTime => Player.FrameTime;
        public static int frameCount { get; private set; }
        internal static void BeginFrame() { frameCount++; time += deltaTime; }
    }
}
