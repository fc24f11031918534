// Stand-in for Unity (UnityEngine.EventSystems.EventSystem, UIBehaviour and the input modules): the current
// event system with the selected object; the pointer events themselves are sent by UnityEngine.Player.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract partial class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public partial class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        internal readonly PointerEventData pointer;

        public EventSystem() => pointer = new PointerEventData(this);

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            // Disabling leaves current null even if another event system is still enabled, where
            // Unity falls back to the next enabled one.
            if (current == this) current = null;
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(currentSelectedGameObject, data, ExecuteEvents.deselectHandler);
            currentSelectedGameObject = selected;
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
        }

        /// <summary>The objects under the pointer, topmost first: what the pointer hovers.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var i = 0;
            foreach (var go in pointer.hovered)
                if (go != null && go.activeInHierarchy) raycastResults.Add(new RaycastResult { gameObject = go, depth = i++, screenPosition = eventData.position });
        }
    }

    public abstract partial class BaseInputModule : UIBehaviour { }

    public partial class StandaloneInputModule : BaseInputModule
    {
        /// <summary>The mouse pointer's data (there is one pointer).</summary>
        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            // Ignores id and create and always returns false, where Unity keeps data per pointer
            // id and returns true when it creates new data.
            data = (EventSystem.current ?? GetComponent<EventSystem>())?.pointer ?? new PointerEventData(null);
            return false;
        }
    }
}
