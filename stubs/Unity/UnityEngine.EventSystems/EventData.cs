// Stand-in for Unity (UnityEngine.EventSystems event data): what a handler is told about an event;
// the player loop fills the pointer's.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) => currentEventSystem = eventSystem;
        public EventSystem currentEventSystem { get; }
    }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        /// <summary>The mouse wheel's turn this frame: notches, positive y forward (Input.mouseScrollDelta).</summary>
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        internal bool dragging;
        public Camera pressEventCamera => null;
        internal GameObject pointerEnter, pointerPress;
        public GameObject pointerDrag { get; set; }
        public List<GameObject> hovered { get; } = new();
    }

    public partial struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public int depth { get; set; }
        public Vector2 screenPosition { get; set; }
        public bool isValid => gameObject != null;
    }
}
