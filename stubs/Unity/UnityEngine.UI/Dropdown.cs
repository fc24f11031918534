// Stand-in for Unity (UnityEngine.UI.Dropdown): a list of options with the chosen one in the caption; a click
// opens the list as child objects ("Dropdown List", an item with a Text and a Toggle per option) and a click
// on an item chooses it and closes the list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Dropdown : Selectable, IPointerClickHandler, IShownText
    {
        [Serializable]
        public partial class OptionData
        {
            public string text { get; set; }
            public OptionData() { }
            public OptionData(string text) => this.text = text;
        }

        public partial class DropdownEvent : UnityEvent<int> { }

        int current;
        GameObject list;

        public Text captionText { get; set; }
        public Text itemText { get; set; }
        public List<OptionData> options { get; set; } = new();
        public DropdownEvent onValueChanged { get; set; } = new();

        public int value
        {
            get => current;
            set
            {
                // Clamping comes before the equality check: with three options and 2 chosen,
                // setting 10 does nothing here, while Unity compares the unclamped 10, clamps it
                // to 2 and still invokes onValueChanged.
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (options.Count == 0 || value == current) return;
                current = value;
                Refresh();
                onValueChanged?.Invoke(current);
            }
        }

        string Shown => current < options.Count ? options[current].text ?? "" : "";

        string IShownText.ShownText => captionText == null ? Shown : null;

        void Refresh() { if (captionText != null) captionText.text = Shown; }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
            Refresh();
        }

        public void AddOptions(List<string> texts)
        {
            foreach (var text in texts) options.Add(new OptionData(text));
            Refresh();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!Usable(eventData)) return;
            if (list != null) { Hide(); return; }
            list = new GameObject("Dropdown List", typeof(RectTransform));
            list.transform.SetParent(transform, false);
            for (var i = 0; i < options.Count; i++)
            {
                var item = new GameObject($"Item {i}: {options[i].text}", typeof(RectTransform));
                item.transform.SetParent(list.transform, false);
                var label = item.AddComponent<Text>();
                label.text = options[i].text;
                if (itemText != null) (label.font, label.fontSize, label.color) = (itemText.font, itemText.fontSize, itemText.color);
                var toggle = item.AddComponent<Toggle>();
                toggle.isOn = i == current;
                var index = i;
                toggle.onValueChanged.AddListener(_ => { value = index; Hide(); });
            }
        }

        void Hide()
        {
            // Destroys the list at once, where Unity fades it out and destroys it after a short
            // delay.
            if (list != null) Destroy(list);
            list = null;
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }
    }
}
