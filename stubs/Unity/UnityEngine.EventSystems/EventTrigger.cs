// Stand-in for Unity (UnityEngine.EventSystems.EventTrigger): calls the callbacks of its entries for the pointer events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel }

    public partial class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        public partial class TriggerEvent : UnityEvent<BaseEventData> { }

        public partial class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new();
        }

        public List<Entry> triggers { get; set; } = new();

        /// <summary>
        /// Only the nine pointer, drag and drop methods below call Fire, so Scroll, Select,
        /// Deselect, Move, Submit, Cancel, UpdateSelected and InitializePotentialDrag entries never
        /// run, unlike Unity, whose EventTrigger handles every type.
        /// </summary>
        void Fire(EventTriggerType id, BaseEventData data)
        {
            foreach (var entry in triggers.ToArray()) if (entry.eventID == id) entry.callback.Invoke(data);
        }

        public void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
        public void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
        public void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
        public void OnDrop(PointerEventData eventData) => Fire(EventTriggerType.Drop, eventData);
    }
}
