// Stand-in for Unity (UnityEngine.Time): game time advanced by the player loop, a fixed step a frame
// (the fixed step is the same, so FixedUpdate runs once a frame).
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; private set; }
        public static float fixedTime => time;
        public static float deltaTime => Player.FrameTime;
        internal static int frameCount { get; private set; }
        internal static void BeginFrame() { frameCount++; time += deltaTime; }
    }
}
