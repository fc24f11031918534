/*
 * Shows a draggable, non-modal message window: a scrollable text area with an optional checkbox
 * below it. The content is built in the GetContents override, which the base Awake calls, so
 * MessageText and ToggleController exist before any Initialize call. The Initialize overloads set
 * the title, resize the window to the requested inner size, and then fill in the text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;

/// <summary> Manages a UI window with a standard border and title bar. </summary>
internal class NonModalMessageBoxController : NonModalPanelController {

    private TextRenderer MessageText;
    private ToggleController ToggleController;

    /// <summary>
    /// Inner content size used by Show and by the overload that takes no size.
    /// </summary>
    private static readonly Vector2 DefaultInnerSize = new Vector2(940f, 520f);

    public static void Show( GameManager gameManager, LazyText title, LazyText message) {

        // Creates the box on the main UI canvas at the default size.
        NonModalMessageBoxController messageBox = UIFactory.CreateWithComponent<NonModalMessageBoxController>(gameManager.MainUICanvas);
        messageBox.InitializeNonModalMessageBoxController(gameManager, title, message);
    }

    public void InitializeNonModalMessageBoxController(GameManager gameManager, Vector2 innerSize, LazyText title, LazyText message, TextType textType = TextType.Regular, TextAlignmentOptions textAlignmentOptions = TextAlignmentOptions.TopLeft) {

        InitializeNonModalPanelController(gameManager, title);

        // Resizes the content first, so that the panel, title and button are laid out around the
        // new size before the text is set.
        SetSize(innerSize);
        MessageText.InitializeTextRenderer(GameManager, textType, textAlignmentOptions, message);
    }

    public void InitializeNonModalMessageBoxController(GameManager gameManager, LazyText title, LazyText message, TextType textType = TextType.Regular, TextAlignmentOptions textAlignmentOptions = TextAlignmentOptions.TopLeft) {

        InitializeNonModalMessageBoxController(gameManager, DefaultInnerSize, title, message, textType, textAlignmentOptions);
    }

    /// <summary>
    /// Shows the checkbox, which starts unchecked. Each call adds another handler, while the label
    /// is replaced.
    /// </summary>
    public void AddToggle(LazyText label, ToggleController.ValueChangedEventHandler valueChangedHandler) {

        ToggleController.gameObject.SetActive(true);

        ToggleController.SetText(label);
        ToggleController.ValueChanged += valueChangedHandler;
    }

    protected override GameObject GetContents() {

        GameObject contents = UIFactory.CreateEmpty("Contents");
        UIFactory.SetSizeNew(contents, DefaultInnerSize.x, DefaultInnerSize.y);
        UIFactory.AddBorder(contents, true);
        // The vertical layout stacks the scroll view above the checkbox. The large flexible sizes
        // let the scroll view take all the height the 24-pixel checkbox row does not use.
        contents.AddComponent<VerticalLayoutGroup>().SetConcise(new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, true, true, true, true, 0);

        ScrollViewController scrollView = ScrollViewController.Create( contents );
        scrollView.SetBorderColor(new Color(0, 0, 0, 0));
        scrollView.SetBackgroundColor(new Color(0, 0, 0, 0));
        LayoutElement scrollViewLE = scrollView.gameObject.AddComponent<LayoutElement>();
        scrollViewLE.flexibleWidth = 1000;
        scrollViewLE.flexibleHeight = 1000;

        GameObject panelContent = UIFactory.CreateEmpty("Content");

        var panelContentTrans = panelContent.transform as RectTransform;
        // Top-anchored and stretched across the width, so that as the text grows the content
        // extends downward inside the scroll view.
        panelContentTrans.anchorMin = new Vector2(0, 1);
        panelContentTrans.anchorMax = new Vector2(1, 1);
        panelContentTrans.pivot = new Vector2(0, 1);
        panelContentTrans.offsetMin = new Vector2(0, 0);
        panelContentTrans.offsetMax = new Vector2(0, 0);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(panelContent, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true, 0);
        MessageText = UIFactory.CreateWithComponent<TextRenderer>(panelContent);

        scrollView.SetContents( panelContent );

        UIFactory.SetCustomStretch(panelContent, 0, 0, 1, 1);
        // Height follows the preferred height of the text, which is what makes longer messages
        // scrollable.
        UIFactory.AddContentSizeFitter(panelContent, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        ToggleController = ToggleController.Create( contents );
        ToggleController.gameObject.AddComponent<LayoutElement>().SetConcise(0, 24, 0, 0, 0, 0);
        ToggleController.IsChecked = false;

        // Kept hidden until AddToggle is called, so the layout gives its row no space.
        ToggleController.gameObject.SetActive( false );

        return contents;
    }
}
