/*
 * Wraps the "UI/Slider" prefab's Slider so callers can read and set its range and value, and
 * listen to a ValueChanged event. SetValueSilently changes the value without raising that event.
 * Awake adds a LayoutElement sized to the prefab's rect so layout groups keep the slider at its
 * designed size.
 */
using UnityEngine;
using UnityEngine.UI;

internal class SliderController : ExtendedBehaviour
{
	public static readonly Vector2 DefaultSize = new Vector2(160, 20);

	private Slider Slider;
	/// <summary>
	/// Set only while SetValueSilently runs. OnValueChanged checks it to drop the event raised by
	/// that write.
	/// </summary>
	private bool IsSettingValueSilently;

	public bool WholeNumbers { get { return Slider.wholeNumbers; } set { Slider.wholeNumbers = value; } }
	public float MaxValue { get { return Slider.maxValue; } set { Slider.maxValue = value; } }
	public float MinValue { get { return Slider.minValue; } set { Slider.minValue = value; } }
	public float Value { get { return Slider.value; } set { Slider.value = value; } }

	public UnityEngine.UI.LayoutElement LayoutElement { get; private set; }

	public static SliderController Create(GameObject parent = null)
	{
		// With a null parent, the slider is created at the scene root.
		var gameObject = Instantiate(Resources.Load<GameObject>("UI/Slider"), parent == null ? null : parent.transform);
		var component = gameObject.AddComponent<SliderController>();
		return component;
	}

	void Awake()
	{
		Slider = gameObject.GetComponent<Slider>();

		var rect = transform as UnityEngine.RectTransform;
		LayoutElement = gameObject.AddComponent<LayoutElement>();
		// Reads the prefab's current rect width and height so the slider's layout size matches its
		// designed size.
		LayoutElement.SetConcise(rect.rect.width, rect.rect.height);

		Slider.onValueChanged.AddListener(OnValueChanged);
		IsSettingValueSilently = false;
	}

	public delegate void ValueChangedEventHandler(object sender, float value);
	public event System.Action<object, float> ValueChanged;

	/// <summary>
	/// Slider.value raises onValueChanged synchronously during the assignment, so the flag is
	/// already set when OnValueChanged runs. If the new value clamps to the current one, no event
	/// is raised at all.
	/// </summary>
	public void SetValueSilently(float value)
	{
		IsSettingValueSilently = true;
		Value = value;
		IsSettingValueSilently = false;
	}

	private void OnValueChanged(float value)
	{
		if (ValueChanged != null && !IsSettingValueSilently) { ValueChanged(this, value); }
	}
}
