/*
 * A top-level window that shows a title and a scrollable body of text with active links. Awake
 * builds the scroll view and its auto-sizing content. InitializeRevisedTextBoxController must run
 * before Set, because that is where the text renderer is initialised.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class RevisedTextBoxController : TopLevelWindowController {
    private static readonly Vector2 Size = new Vector2(850f, 720f);
    TextRenderer TextBox;

    protected override void Awake() {
        base.Awake();

        IsDarkBackground = true;
        Content.AddComponent<VerticalLayoutGroup>();

        var scrollViewController = ScrollViewController.Create(Content);
        scrollViewController.SetBackgroundColor(new Color(0f, 0f, 0f, 0f));
        scrollViewController.SetBorderColor(new Color(0f, 0f, 0f, 0f));
        var colorBlock = new ColorBlock {
            normalColor = ColorManager.HighlightSecondary,
            highlightedColor = ColorManager.HighlightSecondary,
            pressedColor = ColorManager.HighlightSecondary.Darken(),
            disabledColor = ColorManager.Disabled,
            colorMultiplier = 1f
        };
        scrollViewController.SetScrollBarColors(colorBlock, new Color(0f, 0f, 0f, 1f));

        var layoutElement = scrollViewController.gameObject.AddComponent<LayoutElement>();
        // The large flexible values make the scroll view take all the space the vertical layout
        // leaves free.
        layoutElement.flexibleWidth = 1000f;
        layoutElement.flexibleHeight = 1000f;

        var content = UIFactory.CreateEmpty("Content");
        // Anchoring to the top edge, stretched across the width with a top-left pivot, makes the
        // content grow downward as the text lengthens.
        content.transform.AsRect().anchorMin = new Vector2(0f, 1f);
        content.transform.AsRect().anchorMax = new Vector2(1f, 1f);
        content.transform.AsRect().pivot = new Vector2(0f, 1f);
        content.transform.AsRect().offsetMin = new Vector2(0f, 0f);
        content.transform.AsRect().offsetMax = new Vector2(0f, 0f);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(content, new RectOffset(6, 6, 6, 6));

        TextBox = UIFactory.CreateWithComponent<TextRenderer>(content);
        scrollViewController.SetContents(content);
        UIFactory.SetCustomStretch(content, 0f, 0f, 1f, 1f);
        // Fitting the height to the preferred size lets long text make the content taller than the
        // view, so it scrolls; the width keeps the stretch.
        UIFactory.AddContentSizeFitter(content, horizontalFit: ContentSizeFitter.FitMode.Unconstrained, verticalFit: ContentSizeFitter.FitMode.PreferredSize);

        UIFactory.SetSize(gameObject, Size);
    }

    public void InitializeRevisedTextBoxController(GameManager gameManager) {
        InitializeTopLevelWindowController(gameManager, headerType: WindowController.HeaderType.Window);
        TextBox.InitializeTextRenderer(gameManager, TextType.Body, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);
    }

    public void Set(LazyText title, LazyText text) {
        SetTitle(title.ToString());
        TextBox.SetText(text);
    }
}
