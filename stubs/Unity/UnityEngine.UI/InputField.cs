// Stand-in for Unity (UnityEngine.UI.InputField): a text the player edits; a click (or selection) gives it the
// focus, the player's `type TEXT` appends to it (onValueChanged), Backspace deletes, and Return or losing the
// selection ends the edit (onEndEdit). The text shows in textComponent, the placeholder while it is empty.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable, IPointerClickHandler, ISelectHandler, IDeselectHandler, IShownText, ITextInput
    {
        public partial class OnChangeEvent : UnityEvent<string> { }
        public partial class SubmitEvent : UnityEvent<string> { }

        string current = "";
        bool focused;

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new();
        public SubmitEvent onEndEdit { get; set; } = new();
        public bool isFocused => focused;

        public string text
        {
            get => current;
            set
            {
                value ??= "";
                if (value == current) return;
                current = value;
                Show();
                onValueChanged?.Invoke(value);
            }
        }

        string IShownText.ShownText => textComponent == null ? current : null;

        void Show()
        {
            if (textComponent != null) textComponent.text = current;
            if (placeholder != null) placeholder.enabled = current.Length == 0;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Show();
        }

        void Focus()
        {
            // Focuses even with no textComponent, where Unity's ActivateInputField refuses without
            // a text component and font.
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
            EventSystem.current?.SetSelectedGameObject(gameObject);
        }

        void EndEdit()
        {
            if (!focused) return;
            focused = false;
            onEndEdit?.Invoke(current);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable(eventData)) Focus(); }
        public virtual void OnSelect(BaseEventData eventData) => Focus();
        public virtual void OnDeselect(BaseEventData eventData) => EndEdit();
        public void TypeText(string typed) { if (IsInteractable()) text = current + typed; }

        void Update()
        {
            if (!focused) return;
            // There is no caret, so this deletes the last character, where Unity deletes the
            // character before the caret.
            if (Input.GetKeyDown(KeyCode.Backspace) && current.Length > 0) text = current[..^1];
            // Return always ends the edit, where a multi-line Unity field inserts a newline.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) EndEdit();
        }

        protected override void OnDisable()
        {
            EndEdit();
            base.OnDisable();
        }
    }
}
