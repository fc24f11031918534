// Stand-in for Unity (UnityEngine.UI.Mask, RectMask2D, CanvasScaler, GraphicRaycaster): masks and the scaler
// are property holders (nothing is drawn); the raycaster finds the graphics of its canvas under a screen point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class RectMask2D : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public partial class CanvasScaler : UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public partial class GraphicRaycaster : UIBehaviour
    {
        /// <summary>Adds the active raycast-target graphics under the point, topmost (last drawn) first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = GetComponentsInChildren<Graphic>()
                .Where(g => g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position) && !Selectable.AnyGroup(g, c => !c.blocksRaycasts))
                .Reverse().ToList();
            for (var i = 0; i < hits.Count; i++)
                resultAppendList.Add(new RaycastResult { gameObject = hits[i].gameObject, depth = i, screenPosition = eventData.position });
        }
    }
}
