/*
 * Wraps a Unity InputField on the same object, exposes its text, and raises ValueChanged and
 * EditEnded when OnTextValueChanged and OnEndEdit are called. Nothing here subscribes those two
 * methods to the InputField's own events.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    internal class InputFieldController : ExtendedBehaviour
    {
		private InputField InputField;

		public static InputFieldController Create(GameObject parent = null)
		{
			GameObject inputField = GameObject.Instantiate(Resources.Load<GameObject>("UI/InputField"), parent == null ? null : parent.transform);
			// Expects the prefab to already carry this component. GetComponent returns null
			// otherwise.
			InputFieldController controller = inputField.GetComponent<InputFieldController>();

			return controller;
		}

		public string Text
		{
			get { return InputField.text; }
			set { InputField.text = value; }
		}

		public event Action<InputFieldController> ValueChanged;

		public event Action<InputFieldController> EditEnded;

		private void Awake()
        {
            name = "Input Field";
			InputField = gameObject.GetAddComponent<InputField>();
        }

		public void RestyleMenu()
		{
			// Replaces the whole ColorBlock, so any tints set before are discarded, including fade
			// and multiplier settings.
			InputField.colors = new ColorBlock()
			{
				fadeDuration = 0.1f,
				colorMultiplier = 1.0f,
				normalColor = new Color(1, 0.5f, 0, 0.5f),
				highlightedColor = new Color(0.9f, 0.45f, 0, 0.5f),
				pressedColor = new Color(0.75f, 0.425f, 0, 0.5f),
				disabledColor = new Color(0.5f, 0.25f, 0, 0.5f)
			};
		}

		public void OnTextValueChanged()
		{
			if(ValueChanged != null)
			{
				ValueChanged(this);
			}
		}

		public void OnEndEdit()
		{
			if(EditEnded != null)
			{
				EditEnded(this);
			}
		}
    }
