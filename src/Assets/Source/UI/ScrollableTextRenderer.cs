/*
 * Puts a text renderer inside a transparent scroll view so long text scrolls vertically. Awake
 * builds the hierarchy: a scroll view that fills this object, a content object with padding and a
 * vertical layout, and the text renderer inside it. A content size fitter keeps the content's
 * height equal to the text's preferred height. The public methods pass calls on to the inner
 * renderer or the scroll view.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A TextRenderer with ui.
/// </summary>
internal class ScrollableTextRenderer : ExtendedBehaviour
{
	private ScrollViewController ScrollView;
	private TextRenderer TextRenderer;

	private void Awake()
	{
		name = "Scrollable Text Renderer";

		// A plain GameObject has only a Transform, and the stretch and layout calls below need a
		// RectTransform.
		if (gameObject.GetComponent<RectTransform>() == null) { gameObject.AddComponent<RectTransform>(); }

		// This renderer is replaced a few lines below. Only the one created inside the content
		// object receives the calls made through this class.
		TextRenderer = global::TextRenderer.CreateWithinContainer(gameObject);
		UIFactory.SetCustomStretch(TextRenderer.ContainerObject, 0, 0, 1, 1);

		ScrollView = ScrollViewController.Create(gameObject);
		ScrollView.SetBackgroundColor(new Color(0, 0, 0, 0));
		ScrollView.SetBorderColor(new Color(0, 0, 0, 0));
		var block = new ColorBlock()
		{
			normalColor = ColorManager.HighlightSecondary,
			highlightedColor = ColorManager.HighlightSecondary,
			pressedColor = ColorManager.HighlightSecondary.Darken(0.5f),
			disabledColor = ColorManager.Disabled,
			colorMultiplier = 1
		};
		// The scrollbars are given the prototype look here: secondary-highlight handles on opaque
		// black tracks, whatever the UI type setting.
		ScrollView.SetScrollBarColors(block, new Color(0, 0, 0, 1));
		UIFactory.SetCustomStretch(ScrollView.gameObject, 0, 0, 1, 1);

		var content = UIFactory.CreateEmpty("Content");
		((RectTransform)content.transform).anchorMin = new Vector2(0, 1);
		((RectTransform)content.transform).anchorMax = new Vector2(1, 1);
		((RectTransform)content.transform).pivot = new Vector2(0, 1);
		((RectTransform)content.transform).offsetMin = new Vector2(0, 0);
		((RectTransform)content.transform).offsetMax = new Vector2(0, 0);
		// Six units of padding on every side keep the text off the scroll view's edges.
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(content, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft);
		TextRenderer = UIFactory.CreateWithComponent<TextRenderer>(content);
		ScrollView.SetContents(content);

		UIFactory.SetCustomStretch(content, 0, 0, 1, 1);
		// Width is left to the anchors and height follows the preferred size. As text is added,
		// the content grows taller and the scroll range grows with it.
		UIFactory.AddContentSizeFitter(content, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
	}

	public void InitializeScrollableTextRenderer(GameManager gameManager, TextType textType, TMPro.TextAlignmentOptions alignment, LazyText text = null, TextLinkMode linkMode = TextLinkMode.Inactive)
	{
		TextRenderer.InitializeTextRenderer(gameManager, textType, alignment, text, linkMode);
	}

	public void SetText(LazyText text)
	{
		TextRenderer.SetText(text);
	}

	/// <summary>
	/// Rebuilds the layout first so the content size fitter has already measured newly set text. If
	/// the position were set against the old size, the view would stop short of the new bottom.
	/// </summary>
	public void ScrollToBottomLeft()
	{
		LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollView.gameObject.GetComponent<RectTransform>());

		ScrollView.SetPositionBottomLeft();
	}

	public void SetBackgroundColor(Color color)
	{
		ScrollView.SetBackgroundColor(color);
	}

	public void SetBorderColor(Color color)
	{
		ScrollView.SetBorderColor(color);
	}
}
