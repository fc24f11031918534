// Stand-in for Unity (UnityEngine.Bounds): an axis-aligned box by centre and extents (TMP_Text.bounds).
namespace UnityEngine
{
    public partial struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size => extents * 2f;
    }
}
