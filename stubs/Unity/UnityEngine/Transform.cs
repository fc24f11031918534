// Stand-in for Unity (UnityEngine.Transform): the hierarchy (parent, ordered children, Find by path)
// and position and scale; a rotation is kept but does not turn positions (the client only copies the
// camera's, which never turns).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new();
        internal Vector3 localPos;
        Vector3 scale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        internal Vector3 lossyScale => parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale);

        /// <summary>While a raycast, which moves nothing, looks at every graphic: each transform's world position, worked out once.</summary>
        internal static Dictionary<Transform, Vector3> knownPositions;

        public Vector3 position
        {
            get
            {
                // While the cache is set, a stored position is returned even if the transform has
                // moved since; Unity always works it out anew.
                if (knownPositions != null && knownPositions.TryGetValue(this, out var known)) return known;
                var p = parentT == null ? localPosition : parentT.TransformPoint(localPosition);
                if (knownPositions != null) knownPositions[this] = p;
                return p;
            }
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        internal Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var d = p - position;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || p == parentT && p != null) return;
            var world = position;
            var worldScale = lossyScale;
            var size = this is RectTransform r ? r.rect.size : default;
            var wasActive = gameObject.activeInHierarchy;
            if (parentT != null) parentT.children.Remove(this);
            else GameObject.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isAsset && !gameObject.destroyed) GameObject.roots.Add(gameObject);
            if (worldPositionStays)
            {
                var ps = p == null ? Vector3.one : p.lossyScale;
                scale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
                position = world;
            }
            if (wasActive != gameObject.activeInHierarchy) Lifecycle.ActivationChanged(gameObject, !wasActive);
            if (this is RectTransform rt && rt.rect.size != size) rt.DimensionsChanged();
        }

        List<Transform> Siblings => parentT != null ? parentT.children : null;
        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? GameObject.roots.IndexOf(gameObject);
        public void SetSiblingIndex(int index)
        {
            var list = Siblings;
            // A root transform keeps its place here, unlike Unity, which reorders it among the
            // scene's root objects.
            if (list == null) return;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>The child at the path "a/b/c" below this, active or not.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal virtual void CopyFrom(Transform t)
        {
            localPos = t.localPos;
            scale = t.scale;
            rotation = t.rotation;
        }

        /// <summary>Puts a RectTransform in place of the plain Transform, as AddComponent&lt;RectTransform&gt; does.</summary>
        internal void ReplaceWith(Transform t)
        {
            t.owner = owner;
            t.parentT = parentT;
            t.localPos = localPos;
            t.scale = scale;
            t.rotation = rotation;
            t.children.AddRange(children);
            foreach (var c in children) c.parentT = t;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = t;
            owner.components[0] = t;
            destroyed = true;
        }
    }
}
