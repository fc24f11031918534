// Stand-in for Unity's assets (Sprite, Material, Shader, Font, AudioClip, Mesh, AnimationCurve): the art is
// missing, so these hold only what the client sets and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Sprite : Object
    {
        public Rect rect { get; internal set; } = new(0f, 0f, 64f, 64f);
    }

    public sealed partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new();
        /// <summary>
        /// An unknown name creates and caches a new Shader in this stub. Unity's Shader.Find
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, Color> colors = new();
        readonly Dictionary<string, float> floats = new();
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var (k, v) in source.colors) colors[k] = v;
            foreach (var (k, v) in source.floats) floats[k] = v;
        }
        internal Shader shader;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public sealed partial class Font : Object
    {
        public Font(string name) => this.name = name;
    }

    public sealed partial class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed partial class Mesh : Object
    {
        readonly List<Vector3> verts = new();
        readonly List<int> tris = new();
        readonly List<Vector2> uv = new();
        public void SetVertices(List<Vector3> inVertices) { verts.Clear(); verts.AddRange(inVertices); }
        public void SetTriangles(List<int> inTriangles, int submesh) { tris.Clear(); tris.AddRange(inTriangles); }
        public void SetUVs(int channel, List<Vector2> inUVs) { uv.Clear(); uv.AddRange(inUVs); }
        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(verts); }
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(tris); }
        /// <summary>
        /// Both recalculations do nothing in this stub, unlike Unity, which computes normals and
        /// bounds from the vertices and triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public partial struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, straight between them (Unity's are smooth), flat outside them.</summary>
    [System.Serializable]
    public partial class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (var i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var (a, b) = (keys[i - 1], keys[i]);
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            return keys[^1].value;
        }
    }
}
