// Stand-in for Unity's Instantiate: copies a GameObject tree with its components and their serialized fields
// (all fields of the stand-in's own components; public or [SerializeField] fields of the client's scripts),
// pointing references inside the tree at the copies, then wakes the copy as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly Stand = typeof(Object).Assembly;
        static readonly HashSet<Type> Bases = new() { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a GameObject or a component can be copied in this stub. Any other engine
            // object, such as a ScriptableObject, throws here, while Unity's Instantiate copies
            // it.
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new NotSupportedException($"Instantiate of a {original.GetType().Name}");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(source, map);
            foreach (var (from, to) in map)
                if (from is Component c && c is not Transform) CopyFields(c, to, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            copy.isAsset = false;
            if (parent == null)
            {
                GameObject.roots.Add(copy);
                if (copy.activeInHierarchy) Lifecycle.ActivationChanged(copy, true);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, true, source.transform is RectTransform);
            copy.SetActive(source.activeSelf);
            copy.layer = source.layer;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyFrom(source.transform);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                if (c is Behaviour b) ((Behaviour)cc).enabledField = b.enabled;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                var cc = CopyTree(child.gameObject, map).transform;
                cc.parentT = copy.transform;
                copy.transform.children.Add(cc);
                cc.gameObject.isAsset = false;
            }
            return copy;
        }

        static bool Serialized(FieldInfo f) => f.DeclaringType.Assembly == Stand
            || ((f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

        /// <summary>What Unity serializes: simple values, engine objects, [Serializable] classes, and arrays and lists of these.</summary>
        static bool Serializable(Type t) =>
            t.IsArray ? Serializable(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serializable(t.GetGenericArguments()[0])
            : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
              || t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.GetName().Name.StartsWith("System");

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth = 0)
        {
            for (var t = from.GetType(); t != null && !Bases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                    if (Serialized(f) && TryCopy(f.GetValue(from), map, depth, out var v)) f.SetValue(to, v);
        }

        static bool TryCopy(object v, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = v;
            switch (v)
            {
                case null or string or Enum: return true;
                case Object o: copy = map.TryGetValue(o, out var m) ? m : o; return true;
                case Delegate: return false;
                case Events.UnityEventBase e:
                    var events = (Events.UnityEventBase)Activator.CreateInstance(v.GetType(), true);
                    foreach (var (target, method) in e.persistent) events.persistent.Add((map.TryGetValue(target, out var t) ? (Object)t : target, method));
                    copy = events;
                    return true;
            }
            var type = v.GetType();
            // A struct is copied whole, private fields included, even when it is a custom struct
            // without [Serializable]. Unity copies only [Serializable] custom structs, and only
            // their serialized fields, and leaves the rest at their defaults.
            if (type.IsValueType) return true;
            if (depth > 8) return false;
            if (v is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < a.Length; i++) if (TryCopy(array.GetValue(i), map, depth + 1, out var e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) list.Add(TryCopy(item, map, depth + 1, out var e) ? e : null);
                copy = list;
                return true;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != Stand || type.Assembly.GetName().Name.StartsWith("System")) return false;
            copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(v, copy, map, depth + 1);
            return true;
        }
    }
}
