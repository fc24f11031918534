// Stand-in for Unity (UnityEngine.GameObject): a named node of the scene with a Transform and components,
// active or not; the scene is the list of root objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new();
        internal readonly List<Component> components = new();
        internal bool isAsset;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] types) : this(name, false)
        {
            foreach (var type in types) AddComponent(type);
        }

        internal GameObject(string name, bool asset, bool rect = false)
        {
            this.name = name;
            isAsset = asset;
            var t = rect ? new RectTransform() : new Transform();
            t.owner = this;
            components.Add(t);
            if (!asset) roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        public GameObject gameObject => this;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent is { } p ? p.gameObject.activeInHierarchy : !isAsset);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Lifecycle.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is not RectTransform) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Added(c);
            return c;
        }

        IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

        IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
                foreach (var go in child.gameObject.Subtree(includeInactive))
                    yield return go;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Subtree(includeInactive).SelectMany(g => g.Live.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is { } c) return c;
            return default;
        }

        /// <summary>The first active object named so, or at the path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            foreach (var root in roots.ToArray())
            {
                if (!root.activeInHierarchy) continue;
                if (name.Contains('/'))
                {
                    var path = name.TrimStart('/');
                    var slash = path.IndexOf('/');
                    if (slash < 0) { if (root.name == path) return root; continue; }
                    if (root.name != path[..slash]) continue;
                    var found = root.transform.Find(path[(slash + 1)..]);
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                else
                {
                    var found = root.Subtree(false).FirstOrDefault(g => g.name == name);
                    if (found != null) return found;
                }
            }
            return null;
        }

        internal static IEnumerable<GameObject> AllInScene() => roots.ToArray().SelectMany(r => r.Subtree(true));

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var c in components.ToArray()) c.OnRemoved();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            if (transform.parentT != null) transform.parentT.children.Remove(transform);
            else roots.Remove(this);
        }
    }
}
