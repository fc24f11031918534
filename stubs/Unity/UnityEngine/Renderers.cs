// Stand-in for Unity's renderers, colliders and audio source (Renderer, MeshRenderer, MeshFilter, SpriteRenderer, ParticleSystem,
// PolygonCollider2D, AudioSource) and ScreenCapture: nothing is drawn or heard; they hold what the client sets, and a screenshot is blank.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material own;
        Material sharedMaterial;
        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get => own ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
            set => own = sharedMaterial = value;
        }
        public int sortingOrder { get; set; }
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
        internal bool isPlaying;
        public float time { get; set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's ParticleSystem: its settings; no particle is simulated or drawn.</summary>
    public sealed partial class ParticleSystem : Component
    {
        ParticleSystem.MinMaxGradient startColor = Color.white;
        internal bool isPlaying;

        public uint randomSeed { get; set; }
        public MainModule main => new(this);
        public void Play() => isPlaying = true;

        /// <summary>A view of the system's main settings: setting through a copy changes the system, as in Unity.</summary>
        public partial struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }

        public partial struct MinMaxGradient
        {
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new() { color = color };
        }
    }

    /// <summary>Stand-in for Unity's PolygonCollider2D: the outline paths (no physics runs).</summary>
    public sealed partial class PolygonCollider2D : Behaviour
    {
        readonly System.Collections.Generic.List<Vector2[]> paths = new();
        public int pathCount
        {
            get => paths.Count;
            set { while (paths.Count > value) paths.RemoveAt(paths.Count - 1); while (paths.Count < value) paths.Add(new Vector2[0]); }
        }
        public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();
    }

    /// <summary>Stand-in for Unity's ScreenCapture: there is no renderer, so the picture written is a blank one of the screen's size.</summary>
    public static partial class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            var rows = new System.IO.MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(rows, System.IO.Compression.CompressionLevel.Fastest, true))
                for (int y = 0; y < Screen.height; y++) zlib.Write(new byte[1 + 3 * Screen.width]);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, Screen.width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(System.MemoryExtensions.AsSpan(header, 4), Screen.height);
            header[8] = 8; header[9] = 2; // 8 bits a channel, RGB
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", rows.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            System.IO.File.WriteAllBytes(filename, png.ToArray());
        }

        static void WriteChunk(System.IO.Stream png, string type, byte[] data)
        {
            var chunk = new byte[8 + data.Length + 4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(System.MemoryExtensions.AsSpan(chunk, 8 + data.Length), ~crc);
            png.Write(chunk);
        }
    }
}
