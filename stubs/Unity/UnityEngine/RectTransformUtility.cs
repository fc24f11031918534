// Stand-in for Unity (UnityEngine.RectTransformUtility): between screen points and rectangles; screen-space
// overlay canvases make world units screen pixels, so a null camera means "the screen".
namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
        {
            var r = rectTransform.rect;
            return canvas != null && canvas.pixelPerfect ? new Rect(Mathf.Round(r.x), Mathf.Round(r.y), Mathf.Round(r.width), Mathf.Round(r.height)) : r;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null) =>
            rect.rect.Contains((Vector2)rect.InverseTransformPoint(ScreenToWorld(rect, screenPoint, cam)));

        /// <summary>
        /// Always true here; Unity returns false when the ray through the screen point misses the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = ScreenToWorld(rect, screenPoint, cam);
            return true;
        }

        static Vector3 ScreenToWorld(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
    }
}
