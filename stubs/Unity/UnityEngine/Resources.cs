// Stand-in for Unity (UnityEngine.Resources): prefabs are JSON files under src/Assets/Resources (found
// upward from the current directory or the program's folder); other assets (sprites, textures,
// materials, fonts, audio) are missing art: a blank placeholder named after the path's last part.
//
// Prefab format, <path>.json:
//   { "name": "Menu", "active": true, "rect": true,
//     "transform": { "anchorMin": [0,0], "anchorMax": [1,1], "pivot": [0.5,0.5], "sizeDelta": [0,0],
//                    "anchoredPosition": [0,0], "localPosition": [0,0,0], "localScale": [1,1,1] },
//     "components": [ { "type": "UnityEngine.UI.Text", "enabled": true, "text": "Hello", "fontSize": 14 } ],
//     "children": [ { "name": "Child", ... } ] }
// A component's other keys set its fields or properties of that name: numbers, booleans, strings, enum
// names, [x,y(,z,w)] for vectors, [r,g,b,a] for colours, [l,r,t,b] for RectOffset, [[time,value],...] for
// AnimationCurve, arrays for arrays and lists, objects for serializable classes, [{"target": path, "method":
// "Type.Method"}, ...] for a UnityEvent's persistent calls. A GameObject or component
// reference is the path of an object of the prefab from its root ("" for the root, "A/B" below it), or
// "@" and the Resources path of another prefab ("@Map/Region"); another asset reference is its Resources path. Types are looked up by full or plain name in the assemblies loaded with this one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new();
        static string root;

        /// <summary>The Resources folder: src/Assets/Resources above the current directory or the program's.</summary>
        internal static string Root => root ??= new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }
            .SelectMany(Upward).Select(d => Path.Combine(d, "src", "Assets", "Resources")).FirstOrDefault(Directory.Exists) ?? "";

        static IEnumerable<string> Upward(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent) yield return d.FullName;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((type, path), out var o)) return o;
            if (type == typeof(GameObject))
            {
                var file = Path.Combine(Root, path + ".json");
                o = File.Exists(file) ? Prefab.Read(file) : null;
            }
            else o = Placeholder(type, path);
            if (o != null) loaded[(type, path)] = o;
            return o;
        }

        /// <summary>The prefabs in the folder; other assets have no art, so a folder holds none of them.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (typeof(T) != typeof(GameObject) || !Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).ToArray();
        }

        static Object Placeholder(Type type, string path)
        {
            var name = path.Split('/', '\\').Last();
            Object o = type == typeof(Sprite) ? new Sprite()
                : type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(64, 64)
                : type == typeof(Material) ? new Material((Shader)null)
                : type == typeof(Font) ? new Font(name)
                : type == typeof(AudioClip) ? new AudioClip()
                : null;
            if (o != null) o.name = name;
            return o;
        }
    }

    /// <summary>Reads a JSON prefab (format above) into an asset GameObject tree.</summary>
    internal static class Prefab
    {
        static readonly Dictionary<string, Type> types = new();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Read(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var pending = new List<(Component, JsonElement)>();
            var go = Build(doc.RootElement, null, pending);
            foreach (var (c, json) in pending)
                foreach (var p in json.EnumerateObject())
                    if (p.Name is not ("type" or "enabled")) Set(c, p.Name, p.Value, go);
            return go;
        }

        static GameObject Build(JsonElement json, Transform parent, List<(Component, JsonElement)> pending)
        {
            var go = new GameObject(Str(json, "name") ?? "GameObject", true, json.TryGetProperty("rect", out var r) && r.GetBoolean());
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            if (json.TryGetProperty("transform", out var t))
                foreach (var p in t.EnumerateObject()) Set(go.transform, p.Name, p.Value, go);
            if (json.TryGetProperty("components", out var cs))
                foreach (var cj in cs.EnumerateArray())
                {
                    var type = FindType(Str(cj, "type"));
                    var c = go.GetComponent(type) is { } existing && (type == typeof(Transform) || type == typeof(RectTransform)) ? existing : go.AddComponent(type);
                    if (c is Behaviour b && cj.TryGetProperty("enabled", out var e)) b.enabledField = e.GetBoolean();
                    pending.Add((c, cj));
                }
            if (json.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, pending);
            if (json.TryGetProperty("active", out var a)) go.SetActive(a.GetBoolean());
            return go;
        }

        static string Str(JsonElement json, string key) => json.TryGetProperty(key, out var v) ? v.GetString() : null;

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var context = AssemblyLoadContext.GetLoadContext(typeof(Prefab).Assembly);
            // The game's scripts (Assembly-CSharp, as Unity names it) even when nothing has loaded them yet.
            try { context.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp")); } catch (IOException) { }
            var all = context.Assemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } });
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                ?? all.FirstOrDefault(x => x.Name == name) ?? throw new TypeLoadException($"Prefab type '{name}' not found");
            return types[name] = t;
        }

        static void Set(object target, string member, JsonElement value, GameObject root)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                if (type.GetField(member, Members | BindingFlags.DeclaredOnly) is { } f) { f.SetValue(target, Convert(value, f.FieldType, root)); return; }
                if (type.GetProperty(member, Members | BindingFlags.DeclaredOnly) is { CanWrite: true } p) { p.SetValue(target, Convert(value, p.PropertyType, root)); return; }
            }
            throw new MissingMemberException(target.GetType().Name, member);
        }

        static float[] Floats(JsonElement v) => v.EnumerateArray().Select(e => e.GetSingle()).ToArray();

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return v.GetString();
            if (type == typeof(bool)) return v.GetBoolean();
            if (type.IsEnum) return Enum.Parse(type, v.GetString());
            if (type.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), type);
            if (type == typeof(Vector2)) { var f = Floats(v); return new Vector2(f[0], f[1]); }
            if (type == typeof(Vector3)) { var f = Floats(v); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f); }
            if (type == typeof(Vector4)) { var f = Floats(v); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (type == typeof(Color)) { var f = Floats(v); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
            if (type == typeof(Rect)) { var f = Floats(v); return new Rect(f[0], f[1], f[2], f[3]); }
            if (type == typeof(RectOffset)) { var f = Floats(v); return new RectOffset((int)f[0], (int)f[1], (int)f[2], (int)f[3]); }
            if (type == typeof(AnimationCurve)) return new AnimationCurve(v.EnumerateArray().Select(k => new Keyframe(k[0].GetSingle(), k[1].GetSingle())).ToArray());
            if (typeof(Object).IsAssignableFrom(type))
            {
                var path = v.GetString();
                if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return Resources.Load(path, type);
                var t = path.StartsWith('@') ? Resources.Load<GameObject>(path[1..])?.transform ?? throw new ArgumentException($"No prefab '{path[1..]}'")
                    : path == "" ? root.transform : root.transform.Find(path) ?? throw new ArgumentException($"Prefab {root.name} has no '{path}'");
                return type == typeof(GameObject) ? t.gameObject : t.GetComponent(type);
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                var events = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                foreach (var call in v.EnumerateArray())
                {
                    var target = (Transform)Convert(call.GetProperty("target"), typeof(Transform), root);
                    var method = call.GetProperty("method").GetString();
                    events.persistent.Add((target.GetComponent(FindType(method[..method.LastIndexOf('.')])), method[(method.LastIndexOf('.') + 1)..]));
                }
                return events;
            }
            if (type.IsArray)
            {
                var items = v.EnumerateArray().Select(e => Convert(e, type.GetElementType(), root)).ToArray();
                var a = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, a, items.Length);
                return a;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in v.EnumerateArray()) list.Add(Convert(e, type.GetGenericArguments()[0], root));
                return list;
            }
            var o = Activator.CreateInstance(type, true);
            foreach (var p in v.EnumerateObject()) Set(o, p.Name, p.Value, root);
            return o;
        }
    }
}
