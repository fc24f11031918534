/*
 * Adds a text label to the styled button: a text renderer placed in the base class's Content,
 * filling it, centred, with the button-label text type. The methods set its text, style, colour,
 * margin and tooltip. SetGameManager must run before a tooltip is set, and SetTooltip does this
 * itself.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class TextStyledButtonController : StyledButtonControllerBase
{
	private TextRenderer TextRenderer;

	public string Text { set { TextRenderer.SetTextExt(value); } get { return TextRenderer.text; } }
	public LazyText LazyText { set { TextRenderer.SetText(value); } }

	protected override void Awake()
	{
		base.Awake();

		TextRenderer = global::TextRenderer.CreateWithinContainer(Content);
		UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0, 0, 1, 1);
		// Starts with no game manager. A manager is supplied later through SetGameManager or
		// SetTooltip.
		TextRenderer.InitializeTextRenderer(null, TextType.ButtonLabel, TextAlignmentOptions.Center);
	}
	
	public void SetGameManager(GameManager gameManager)
	{
		// Initializes the renderer again with the manager, keeping its current text type and
		// alignment, and sets links to tooltip-only mode.
		TextRenderer.InitializeTextRenderer(gameManager, TextRenderer.TextType, TextRenderer.alignment, null, TextLinkMode.TooltipOnly);
	}

	public void SetTextType(TextType textType)
	{
		TextRenderer.SetTextType(textType);
	}

	public void SetTextAlignment(TextAlignmentOptions alignment)
	{
		TextRenderer.alignment = alignment;
	}
	
	public void SetTooltip(GameManager gameManager, LazyText tooltip)
	{
		// The renderer is initialized with the manager first, so it has the manager before the
		// tooltip is given to it.
		SetGameManager(gameManager);
		TextRenderer.SetTooltip(tooltip);
	}

	public void HideTooltipHack() => TextRenderer.HideTooltip();
	
	public void SetColor(Color color)
	{
		TextRenderer.color = color;
	}

	public void SetMargin(Vector4 margin)
	{
		TextRenderer.margin = margin;
	}
}
