/*
 * Base button that stacks overlay images on the button's own image to show its states. Awake
 * creates them as children in this order: Content for subclass visuals, Highlight for edge lines,
 * Film for a tint over the whole button, and Glow, which extends past the edges. Later siblings
 * draw on top. Pointer handlers show Glow on hover and a darker Film while pressed. Enable and
 * disable hooks hide the Film or show it with the disabled tint. All pointer effects are skipped
 * while the button is disabled.
 */
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class StyledButtonControllerBase : RevisedButtonControllerBase
{
	private static readonly Color DefaultDisabledColor = new Color(0.05f, 0.05f, 0.05f, 0.5f);
	private static readonly Color DefaultPressedColor = new Color(0, 0, 0, 0.25f);

	public enum HighlightTypes
	{
		TopAndBottom = 0,
		TopOnly      = 1,
		BottomOnly   = 2,
		Off          = 3
	}

	/// <summary>
	/// A persistent tint drawn over the button. Fully transparent means no film. OnPointerUp
	/// returns to this colour after a press.
	/// </summary>
	private Color _FilmColor = new Color(0, 0, 0, 0);
	private Color _DisabledColor = DefaultDisabledColor;
	private Color _HighlightColor = ColorManager.HighlightPositive;

	private HighlightTypes _HighlightType = HighlightTypes.TopAndBottom;

	protected GameObject Content { get; private set; }

	protected Image Highlight { get; private set; }
	protected Image Film { get; private set; }
	protected Image Glow { get; private set; }

	/// <summary>
	/// The new colour is applied to the film right away only while the button is disabled.
	/// </summary>
	public Color DisabledColor
	{
		set
		{
			_DisabledColor = value;

			if (!IsButtonEnabled) { Film.color = _DisabledColor; }
		}
		get { return _DisabledColor; }
	}

	public Color FilmColor
	{
		set
		{
			Film.color = value;
			// A fully transparent colour turns the film object off instead of leaving an invisible
			// overlay active.
			Film.gameObject.SetActive(value != new Color(0, 0, 0, 0));
			_FilmColor = value;
		}
		get { return _FilmColor; }
	}

	public Color HighlightColor
	{
		set
		{
			_HighlightColor = value;

			// While the type is Off, the colour is only stored. Switching HighlightType back to a
			// visible type applies it.
			if (_HighlightType != HighlightTypes.Off) { Highlight.color = _HighlightColor; }
		}
		get { return _HighlightColor; }
	}

	public HighlightTypes HighlightType
	{
		// Each visible type selects a matching pair of highlight and glow sprites and restores
		// their colours. Off only makes both images transparent and keeps the last sprites.
		set
		{
			_HighlightType = value;

			if (_HighlightType == HighlightTypes.TopAndBottom)
			{
				Highlight.color = _HighlightColor;
				Highlight.sprite = MainManager.ResourceManager.GetImage("button_highlight_both");
				Glow.sprite = MainManager.ResourceManager.GetImage("button_highlightglow_both");
				Glow.color = Color.white;
			}
			else if (_HighlightType == HighlightTypes.TopOnly)
			{
				Highlight.color = _HighlightColor;
				Highlight.sprite = MainManager.ResourceManager.GetImage("button_highlight_top");
				Glow.sprite = MainManager.ResourceManager.GetImage("button_highlightglow_top");
				Glow.color = Color.white;
			}
			else if (_HighlightType == HighlightTypes.BottomOnly)
			{
				Highlight.color = _HighlightColor;
				Highlight.sprite = MainManager.ResourceManager.GetImage("button_highlight_bottom");
				Glow.sprite = MainManager.ResourceManager.GetImage("button_highlightglow_bottom");
				Glow.color = Color.white;
			}
			else if (_HighlightType == HighlightTypes.Off)
			{
				Highlight.color = new Color(0, 0, 0, 0);
				Glow.color = new Color(0, 0, 0, 0);
			}
		}
		get { return _HighlightType; }
	}

	protected override void Awake()
	{
		base.Awake();

		// The button's base image is half-transparent black, and the overlay images sit above it.
		Image.color = new Color(0, 0, 0, 0.5f);

		Content = UIFactory.CreateEmpty("Content", gameObject);
		UIFactory.SetCustomStretch(Content, 0, 0, 1, 1);
		
		Highlight = UIFactory.CreateWithComponent<Image>("Highlight", gameObject)
			.SetConcise(ColorManager.HighlightPositive, null, null, Image.Type.Sliced);
		// The overlays don't take raycasts, so pointer events still go to the button underneath.
		Highlight.raycastTarget = false;
		UIFactory.SetCustomStretch(Highlight.gameObject, 0, 0, 1, 1);
		
		Film = UIFactory.CreateWithComponent<Image>("Film", gameObject)
			.SetConcise(new Color(0, 0, 0, 0.25f), null, null, Image.Type.Simple);
		Film.raycastTarget = false;
		UIFactory.SetCustomStretch(Film.gameObject, 0, 0, 1, 1);
		Film.gameObject.SetActive(false);

		Glow = UIFactory.CreateWithComponent<Image>("Glow", gameObject);
		Glow.type = Image.Type.Sliced;
		Glow.raycastTarget = false;
		var ts = Glow.gameObject.transform as RectTransform;
		if (ts != null)
		{
			ts.anchorMin = new Vector2(0, 0);
			ts.anchorMax = new Vector2(1, 1);
			// Glow extends 4 units past every edge, so it shows as a halo around the button.
			ts.offsetMin = new Vector2(-4, -4);
			ts.offsetMax = new Vector2(4, 4);
		}
		Glow.gameObject.SetActive(false);

		// Runs after Highlight and Glow exist, because the setter writes to both. It assigns the
		// first highlight and glow sprites.
		HighlightType = HighlightTypes.TopAndBottom;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (IsButtonEnabled) { Glow.gameObject.SetActive(true); }
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (IsButtonEnabled) { Glow.gameObject.SetActive(false); }
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		// The pressed tint replaces any custom film colour until the pointer is released.
		if (IsButtonEnabled) { Film.color = DefaultPressedColor; Film.gameObject.SetActive(true); }
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		if (IsButtonEnabled)
		{
			// With no custom film, the film is hidden again. Otherwise the custom colour is
			// restored over the pressed tint.
			if (_FilmColor == new Color(0, 0, 0, 0))
			{
				Film.gameObject.SetActive(false);
			}
			else
			{
				Film.color = _FilmColor;
			}
		}
	}

	protected override void OnButtonEnabled()
	{
		Film.gameObject.SetActive(false);
	}

	/// <summary>
	/// Glow is turned off here as well, because the pointer handlers no longer touch it once the
	/// button is disabled.
	/// </summary>
	protected override void OnButtonDisabled()
	{
		Film.color = DefaultDisabledColor;
		Film.gameObject.SetActive(true);
		Glow.gameObject.SetActive(false);
	}
}
