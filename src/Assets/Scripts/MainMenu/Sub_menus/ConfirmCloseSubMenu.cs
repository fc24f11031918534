/*
 * Builds a hidden confirmation dialog with a title, a body line and YES and NO buttons, laid out
 * through UIFactory. Open stores the action to run and whether YES should hide the dialog, then
 * shows it. YES hides the dialog if asked and then runs the stored action. NO only hides it. The
 * initializer must run before Open or Close, because both use the panel that it creates.
 */
using System;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class ConfirmCloseSubMenuController : SubMenuController
{
    /// <summary>
    /// Static, so every instance shares the same two LazyText values.
    /// </summary>
    static LazyText TitleText = LazyText.Get("Are you sure?");
    static LazyText BodyText = LazyText.Get("This will close your current game");

    GameObject SubMenuPanel;

    Action ConfirmedAction;
    bool CloseMenuOnClose;

    public ConfirmCloseSubMenuController()
    {

    }

    public void InitializeConfirmCloseSubMenuController(GameObject menuContainer)
    {

        SubMenuPanel = UIFactory.CreateEmpty("Confirm Close Game Panel", menuContainer);
        SubMenuPanel.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, type: Image.Type.Sliced);
        SubMenuPanel.AddComponent<LayoutElement>().SetConcise(flexibleWidth: 0.0f, preferredWidth: 340);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(SubMenuPanel, childAlignment: TextAnchor.MiddleCenter, spacing: 0);

        var contents = UIFactory.CreateEmpty("Confirm Close Game Panel Contents", SubMenuPanel);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(contents, childAlignment: TextAnchor.MiddleCenter, spacing: 8);
        UIFactory.AddContentSizeFitter(contents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        var titleText = TextRenderer.CreateWithinContainer(contents);
        titleText.InitializeTextRenderer(null, TextType.BigBold, TMPro.TextAlignmentOptions.Center, TitleText);
        titleText.ContainerLayoutElement.SetConcise(minWidth: 300, preferredHeight: 24);

        // The half-transparent black passed here becomes the body text's container colour, and the
        // 24-unit margins on each side keep the text inside the 300-wide minimum.
        var bodyText = TextRenderer.CreateWithinContainer(contents, new Color(0.0f, 0.0f, 0.0f, 0.5f));
        bodyText.InitializeTextRenderer(null, TextType.SmallBold, TMPro.TextAlignmentOptions.Center, BodyText);
        bodyText.ContainerLayoutElement.SetConcise(minWidth: 300, preferredHeight: 96);
        bodyText.margin = new Vector4(24, 24, 24, 24);

        var buttonRow = UIFactory.CreateEmpty("Buttons Row", contents);
        buttonRow.AddComponent<LayoutElement>().SetConcise(minHeight: 36);
        // Both buttons are forced to expand, so they split the row width equally, with 16 units
        // between them and 8 units of padding at each end.
        buttonRow.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(8, 8, 0, 0), childAlignment: TextAnchor.UpperLeft, childControlHeight: true, childControlWidth: true, childForceExpandHeight: true, childForceExpandWidth: true, spacing: 16);
        var yesButton = UIFactory.CreateWithComponent<TextStyledButtonController>(buttonRow);
        yesButton.HighlightColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
        yesButton.Text = "YES";
        yesButton.Clicked += YesButton_Clicked;
        var noButton = UIFactory.CreateWithComponent<TextStyledButtonController>(buttonRow);
        noButton.HighlightColor = new Color(1.0f, 0.5f, 0.0f, 1.0f);
        noButton.Text = "NO";
        noButton.Clicked += NoButton_Clicked;
        
        // Starts hidden, so the dialog only appears through Open.
        Close();
    }

    private void YesButton_Clicked(object sender, PointerEventData eventData)
    {
        // The hide happens before the action runs, so anything the action shows is not hidden by
        // this click; with the flag false the dialog stays visible after the action.
        if (CloseMenuOnClose)
        {
            Close();
        }
        ConfirmedAction();
    }

    private void NoButton_Clicked(object sender, PointerEventData eventData)
    {
        Close();
    }

    public void Close()
    {
        SubMenuPanel.SetActive(false);
    }
    /// <summary>
    /// Each call replaces the stored action and flag, so only the most recent Open decides what YES
    /// does; the flag defaults to hiding the dialog.
    /// </summary>
    public void Open(Action confirmedAction, bool closeMenuOnClose = true)
    {
        ConfirmedAction = confirmedAction;
        CloseMenuOnClose = closeMenuOnClose;
        SubMenuPanel.SetActive(true);
    }
}
