// Stand-in for Unity (UnityEngine.Canvas, CanvasGroup, RenderMode): a root screen-space canvas covers the
// screen: its rectangle is the screen divided by scaleFactor, scaled back up, so world units are pixels.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
        RenderMode mode = RenderMode.ScreenSpaceOverlay;
        float scale = 1f;

        public RenderMode renderMode { get => mode; set { mode = value; Fit(); } }
        public float scaleFactor { get => scale; set { scale = value; Fit(); } }
        public int sortingOrder { get; set; }
        public bool pixelPerfect { get; set; }

        internal bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        internal Canvas rootCanvas
        {
            get
            {
                var c = this;
                for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() is { } p) c = p;
                return c;
            }
        }

        bool attached;

        /// <summary>Fits when added, not again on each activation: a pooled panel re-activated at the root is nested
        /// again before Unity would drive its rectangle.</summary>
        internal override void OnAttached()
        {
            if (!attached) Fit();
            attached = true;
        }

        internal void Fit()
        {
            if (owner == null || mode != RenderMode.ScreenSpaceOverlay || !isRootCanvas || transform is not RectTransform rt) return;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.localScale = new Vector3(scale, scale, scale);
            rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
