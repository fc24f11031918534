using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Text = Telmetra.StarDynasties.Engine.Text.LazyText;
using Telmetra.StarDynasties.Engine.UI;
using Toggle = UnityEngine.UI.Toggle;

/// <summary>
/// Wraps the prefab's Toggle and replaces its label with a TextRenderer. While disabled, it undoes
/// user changes instead of reporting them.
/// </summary>
internal class ToggleController : ExtendedBehaviour
{
    #region Constants

    public static readonly Vector2 DefaultSize = new Vector2(160f, 21f);
    public static readonly Color DefaultColor = Color.white;

    #endregion

    #region Private fields

	/// <summary>
	/// Shared by all instances. It must have no listeners, or the silent set would not be silent.
	/// </summary>
	private static Toggle.ToggleEvent EmptyToggleEvent = new Toggle.ToggleEvent();

    private Toggle Toggle;
    private TextRenderer Text;
    private Image Icon;

	private bool IsPlayingSoundEffect;

	/// <summary>
	/// Color for the icon.
	/// </summary>
	private Color IconColor;

	#endregion

	#region Public properties

	public LayoutElement LayoutElement { get; private set; }

    #endregion

    #region Events and delegates

    public delegate void ValueChangedEventHandler(object sender, bool isOn);
    public event ValueChangedEventHandler ValueChanged;

    #endregion

    #region MonoBehviour methods

    public bool IsEnabled { get; private set; }

    public bool IsChecked
    {
        get
        {
            return Toggle.isOn;
        }
        set
        {
            // Only the click sound is suppressed; ValueChanged still fires for a programmatic
            // change. The flag is set back to true afterwards whatever it was before.
            IsPlayingSoundEffect = false;

            Toggle.isOn = value;

            IsPlayingSoundEffect = true;
        }
    }

    public static ToggleController Create(GameObject parent = null)
    {
        return CreateText(parent);
    }

    public static ToggleController CreateText(GameObject parent = null)
    {
        // A null parent places the toggle at the scene root.
        GameObject reusableObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/Toggle"), (parent == null) ? null : parent.transform);

        ToggleController toggle = reusableObject.AddComponent<ToggleController>();
        // Only the text variant is restyled; the icon variant keeps the prefab's look. Awake has
        // already run inside AddComponent, so Toggle is set by now.
        toggle.Restyle();

        return toggle;
    }

    public static ToggleController CreateIcon(GameObject parent = null)
    {
        GameObject reusableObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("UI/ToggleIcon"), (parent == null) ? null : parent.transform);

        ToggleController toggle = reusableObject.AddComponent<ToggleController>();

        return toggle;
    }

    private void Awake()
    {
        Text = TextRenderer.CreateWithinContainer(gameObject);

        UIFactory.SetCustomStretch(Text.ContainerObject, 0f, 0f, 1f, 1f);

        // Adjust the anchoring so that the toggle graphic is visible on the left hand side.
        RectTransform textRect = Text.GetComponent<RectTransform>();
        // The 23 left inset leaves room for the check graphic. The other offsets pull the text in
        // by 5 on the right, 1 at the bottom and 2 at the top.
        textRect.offsetMin = new Vector2(23f, 1f);
        textRect.offsetMax = new Vector2(-5f, -2f);
        Text.InitializeTextRenderer(null, TextType.Content, TextAlignmentOptions.TopLeft);

        // Disable inherited text component.
        gameObject.GetComponentInChildren<UnityEngine.UI.Text>().gameObject.SetActive(false);

        // Find the icon image within the tree
        Icon = gameObject.GetComponentInTree<Image>("Image");

        // Cache handles to the main UI elements of the toggle for any interactivity.
        Toggle = gameObject.GetComponent<Toggle>();

        // Wrap the toggle in a layout element to make it simple to set widths.
        textRect = (RectTransform)transform;
        LayoutElement = gameObject.AddComponent<LayoutElement>();
        LayoutElement.SetConcise(textRect.rect.width, textRect.rect.height, 0f, 0f, 0f, 0f);

        IsEnabled = true;
		IsPlayingSoundEffect = true;
        // The listener is added last so that IsEnabled and IsPlayingSoundEffect are set before any
        // change can arrive.
        Toggle.onValueChanged.AddListener(OnValueChanged);
    }
    #endregion

    #region Public 

    /// <summary>
    /// Restyle the toggle to everything is consistent.
    /// </summary>
    public void Restyle()
    {
        (Toggle.targetGraphic as Image).color = ColorManager.HighlightSecondary;
        (Toggle.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("toggle_background");
        (Toggle.graphic as Image).color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }

    /// <summary>
    /// Restyle the toggle to everything is consistent.
    /// </summary>
    public void RestyleMenu()
    {
        (Toggle.targetGraphic as Image).color = new Color(1f, 0.5f, 0f, 0.5f);
        (Toggle.targetGraphic as Image).sprite = MainManager.ResourceManager.GetImage("toggle_background");
        (Toggle.graphic as Image).color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
    /// <summary>
	/// Set the enabled status.
	/// </summary>
	/// <param name="isEnabled">Whether it is enabled</param>
	public void SetStatus(bool isEnabled)
    {
        // The Toggle stays interactable. The disabled state is enforced by reverting the change in
        // OnValueChanged.
        IsEnabled = isEnabled;
        UpdateIconColor();
        UpdateLabelColor();
    }

    /// <summary>
    /// Sets the text of the toggle.
    /// </summary>
    /// <param name="text">Text to show</param>
    public void SetText(Text text)
    {
        if (Text != null)
        {
            Text.SetText(text);
        }
    }

    /// <summary>
    /// Sets the icon of the toggle.
    /// </summary>
    /// <param name="color">Icon color</param>
    /// <param name="sprite">Icon sprite</param>
    public void SetIcon(Color color, Sprite sprite)
    {
        this.IconColor = color;

        if (Icon != null)
        {
            UpdateIconColor();

            Icon.sprite = sprite;
        }
    }

    /// <summary>
    /// Sets the text color of the toggle.
    /// </summary>
    /// <param name="textColor">Text color</param>
    public void SetTextColor(Color textColor)
    {
        UpdateLabelColor();
    }

	/// <summary>
	/// Sets the checked status, but without invoking value changed events. Sometimes you just need to set this silently.
	/// </summary>
	/// <param name="value">Checked value</param>
	public void SetCheckedSilent(bool value)
	{
		// Temporarily remove the listener and set the value.
		Toggle.ToggleEvent originalHandler = this.Toggle.onValueChanged;
		// The whole event is swapped rather than just this listener, so every listener on
		// onValueChanged, including any added elsewhere, misses this change.
		this.Toggle.onValueChanged = EmptyToggleEvent;

		// Set the value.
		this.Toggle.isOn = value;

		// Reinstate the original handler.
		this.Toggle.onValueChanged = originalHandler;
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Updates the icon color based on selection status.
	/// </summary>
	private void UpdateIconColor()
    {
        if (Icon != null)
        {
            if (this.IsEnabled)
            {
                this.Icon.color = this.IconColor;
            }
            else
            {
                // Moves halfway to black and keeps the alpha. For example, (1, 1, 1, 0.8) becomes
                // (0.5, 0.5, 0.5, 0.8).
                this.Icon.color = Color.Lerp(IconColor, Color.black.SetAlpha(IconColor.a), 0.5f);
            }
        }
    }

    /// <summary>
    /// Updates the label color based on selection status.
    /// </summary>
    private void UpdateLabelColor()
    {
        if (Text != null)
        {
            if (this.IsEnabled)
            {
                this.Text.color = ColorLibrary.TextNormal.ToColor();
            }
            else
            {
                this.Text.color = ColorLibrary.Disabled.ToColor();
            }
        }
    }
    #endregion

    #region Event handlers

    /// <summary>
    /// While disabled, a user change is undone, and neither the sound nor ValueChanged fires.
    /// </summary>
    private void OnValueChanged(bool arg0)
    {
        if (this.IsEnabled)
        {
            if (IsPlayingSoundEffect)
            {
				MainManager.AudioManager.PlayEffectSeperately("ButtonClick");
			}

            if (ValueChanged != null)
            {
                ValueChanged(this, arg0);
            }
        }
        else
        {
            // Remove the listener and reset the toggle values.
            Toggle.onValueChanged.RemoveListener(OnValueChanged);
            // Flipping the value back restores the previous state. The listener is detached, so
            // this does not call OnValueChanged again.
            Toggle.isOn = !arg0;

            // Reinstate the listener.
            Toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }
    #endregion
}
