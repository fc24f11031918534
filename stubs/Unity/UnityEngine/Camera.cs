// Stand-in for Unity (UnityEngine.Camera): a perspective camera looking along +z, converting between screen
// pixels (depth = distance along z) and world points.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public sealed partial class Camera : Behaviour
    {
        /// <summary>
        /// Here this is an internal field, so code outside this assembly can neither read nor set
        /// it, unlike Unity's public fieldOfView property.
        /// </summary>
        internal float fieldOfView = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        int Width => targetTexture != null ? targetTexture.width : Screen.width;
        int Height => targetTexture != null ? targetTexture.height : Screen.height;
        float HalfHeightAt(float distance) => distance * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var cam = transform.position;
            var unit = HalfHeightAt(p.z) / (Height / 2f);
            return new Vector3(cam.x + (p.x - Width / 2f) * unit, cam.y + (p.y - Height / 2f) * unit, cam.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var cam = transform.position;
            var d = w.z - cam.z;
            var unit = d == 0f ? 1f : HalfHeightAt(d) / (Height / 2f);
            return new Vector3(Width / 2f + (w.x - cam.x) / unit, Height / 2f + (w.y - cam.y) / unit, d);
        }
    }
}
