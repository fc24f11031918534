// Stand-in for Unity's renderers and audio source (Renderer, MeshRenderer, MeshFilter, SpriteRenderer,
// AudioSource): nothing is drawn or heard; they hold what the client sets.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material own;
        public Material sharedMaterial { get; set; }
        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get => own ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
            set => own = sharedMaterial = value;
        }
        public int sortingOrder { get; set; }
        public bool enabled { get; set; } = true;
    }

    public sealed partial class MeshRenderer : Renderer { }

    public sealed partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
