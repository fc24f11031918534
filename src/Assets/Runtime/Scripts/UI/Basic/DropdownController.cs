/*
 * Wraps a Unity Dropdown instantiated as a child from the "UI/Dropdown" prefab. Awake restyles its
 * background, caption and item text, arrow, popup template and item toggle, then stretches it over
 * this object. Callers fill options with SetValues, read or set the selected index through Value,
 * and receive the selected option's text through ValueChanged. The other members use components
 * cached in Awake.
 */
using Telmetra.StarDynasties.Engine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

    internal class DropdownController : ExtendedBehaviour
    {
        /// <summary>
        /// Index into the option list. Setting Dropdown.value to a different index fires
        /// onValueChanged and therefore ValueChanged.
        /// </summary>
        public int Value
        {
            get
            {
                return Dropdown.value;
            }
            set
            {
                Dropdown.value = value;
            }
        }

        public event Action<string> ValueChanged;

        private Image Image;
        private Dropdown Dropdown;
        private Image ArrowImage;
        private GameObject Template;
        private Toggle Item;

        private void Awake()
        {
            name = "Dropdown";

            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }
            
            GameObject dropdownBase = GameObject.Instantiate(Resources.Load<GameObject>("UI/Dropdown"), gameObject.transform);

            Image = dropdownBase.GetComponent<Image>();
            Image.color = ColorLibrary.UIHighlightedDarker.ToColor();

            Dropdown = dropdownBase.GetComponent<Dropdown>();
            Dropdown.captionText.font = Resources.Load<Font>("Fonts/Signika_Negative/SignikaNegative-Regular");
            Dropdown.captionText.color = ColorLibrary.TextNormal.ToColor();
            Dropdown.itemText.font = Resources.Load<Font>("Fonts/Signika_Negative/SignikaNegative-Regular");
            Dropdown.itemText.color = ColorLibrary.TextNormal.ToColor();

            // The Find calls depend on the prefab's child names. A missing child makes the
            // following .gameObject access throw.
            GameObject arrow = Dropdown.transform.Find("Arrow").gameObject;
            ArrowImage = arrow.GetComponent<Image>();
            ArrowImage.color = ColorLibrary.TextNormal.ToColor();
            ArrowImage.sprite = MainManager.ResourceManager.GetImage("bottomtrianglemarker");

            Template = dropdownBase.transform.Find("Template").gameObject;
            Template.GetComponent<Image>().color = ColorLibrary.UIHighlighted.ToColor();

            // Unity copies this item for every option, so styling it once styles every row.
            GameObject itemBase = Template.transform.Find("Viewport").Find("Content").Find("Item").gameObject;
            Item = itemBase.GetComponent<Toggle>();
            ColorBlock itemColors = Item.colors;
            itemColors.normalColor = ColorLibrary.UIHighlightedDarker.ToColor();
            // The hover color sits halfway between the darker and normal highlight colors. The
            // pressed color is the darker one moved 10% toward black.
            itemColors.highlightedColor = Color.Lerp(ColorLibrary.UIHighlightedDarker.ToColor(), ColorLibrary.UIHighlighted.ToColor(), 0.5f);
            itemColors.pressedColor = Color.Lerp(ColorLibrary.UIHighlightedDarker.ToColor(), Color.black, 0.1f);
            Item.colors = itemColors;

            GameObject checkMark = itemBase.transform.Find("Item Checkmark").gameObject;
            Image checkMarkImage = checkMark.GetComponent<Image>();
            checkMarkImage.sprite = MainManager.ResourceManager.GetImage("checkmark");

            Dropdown.onValueChanged.AddListener(OnValueChanged);

            UIFactory.SetCustomStretch(dropdownBase, 0, 0, 1, 1);
        }

        public void SetValues(List<string> valueList)
        {
            Dropdown.ClearOptions();
            Dropdown.AddOptions(valueList);
        }

        public void SetColors(Color textColor, Color outline, Color normalColor, Color highlightedColor, Color pressedColor)
        {
            Image.color = normalColor;
            Dropdown.captionText.color = textColor;
            Dropdown.itemText.color = textColor;
            ArrowImage.color = textColor;

            // The outline color is applied to the popup template's background image.
            Template.GetComponent<Image>().color = outline;

            ColorBlock itemColors = Item.colors;
            itemColors.normalColor = normalColor;
            itemColors.highlightedColor = highlightedColor;
            itemColors.pressedColor = pressedColor;
            Item.colors = itemColors;
        }

        private void OnValueChanged(int index)
        {
            if(ValueChanged != null)
            {
                // The index comes from Dropdown.onValueChanged and is turned into the option's
                // display text.
                ValueChanged(Dropdown.options[index].text);
            }
        }
    }
