/*
 * Builds a hidden end-of-beta panel with a title, a message and a button whose arrows animate;
 * clicking the button opens a feedback survey page in the browser and hides the panel. The static
 * constructor builds both texts once, and every instance shares them.
 * InitializeWelcomeSubMenuController must run before Open or Close, because it creates
 * WelcomePanel under the given container and leaves it closed. Update rewrites the button label
 * each frame while this object is active.
 */
using System;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class WelcomeSubMenuController : SubMenuController
{
    private GameObject WelcomePanel;
    private ButtonController CloseButton;

    /// <summary>
    /// These are static readonly, so the text is built a single time and the same LazyText objects
    /// are passed to every instance's renderers.
    /// </summary>
    private static readonly LazyText WelcomeMsg;
    private static readonly LazyText WelcomeTitle;
    private const string ButtonText = "<b>>> HAVE YOUR SAY <<</b>";

    static WelcomeSubMenuController()
    {
        WelcomeTitle = LazyText.Get("END OF BETA");

        WelcomeMsg = LazyText.Get();
        WelcomeMsg.Append("Thank you for taking part in the Star Dynasties Closed Beta! I hope you enjoyed playing the game. The beta has now come to an end.");
        WelcomeMsg.Append(Environment.NewLine, Environment.NewLine);
        WelcomeMsg.Append("My sincere thanks for the suggestions and comments that have been made on Discord over the last ten days, it is immensely valuable for me to get your input.");
        WelcomeMsg.Append(Environment.NewLine, Environment.NewLine);
        WelcomeMsg.Append("I'd like to ask 10 minutes of your time to fill out a feedback survey (by clicking the button below). This would be really useful to get your opinion on some specific issues.");
        WelcomeMsg.Append(Environment.NewLine, Environment.NewLine);
        WelcomeMsg.Append("Thank you, and I hope to see you at the game's launch!");
        WelcomeMsg.Append(Environment.NewLine, Environment.NewLine);
        WelcomeMsg.Append("- Alex");
    }

    public void InitializeWelcomeSubMenuController(GameObject menuContainer, MainMenuController mainMenuController)
    {
        WelcomePanel = UIFactory.CreateEmpty("Welcome Panel", menuContainer);
        WelcomePanel.AddComponent<Image>().
            SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);

        // The panel is given a fixed layout size of 680 on one axis.
        WelcomePanel.AddComponent<LayoutElement>().
            SetConcise(0f, 0f, 680f);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(WelcomePanel, null, TextAnchor.MiddleCenter);

        // Add contents container
        GameObject welcomePanelContentsObject = UIFactory.CreateEmpty("Welcome Panel Contents", WelcomePanel);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(welcomePanelContentsObject, null, TextAnchor.MiddleCenter, true, true, true, true, 8f);
        // The contents keep their preferred height, so the panel's height follows the title,
        // message and button.
        UIFactory.AddContentSizeFitter(welcomePanelContentsObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        // Title text
        var titleText = TextRenderer.CreateWithinContainer(welcomePanelContentsObject);
        titleText.InitializeTextRenderer(null, TextType.Title, TextAlignmentOptions.Center, WelcomeTitle);
        titleText.ContainerLayoutElement.SetConcise(300f, 0f, 0f, 24f);

        // Message
        var messageText = TextRenderer.CreateWithinContainer(welcomePanelContentsObject, new Color(0f, 0f, 0f, 0.5f));
        messageText.InitializeTextRenderer(null, TextType.Paragrah, TextAlignmentOptions.Center, WelcomeMsg);
        // The 24-unit margins on all sides pad the message inside its half-transparent box.
        messageText.ContainerLayoutElement.SetConcise(300f, 0f, 0f, 340f);
        messageText.margin = new Vector4(24f, 24f, 24f, 24f);

        // Add close button
        CloseButton = MainMenuController.AddButton(welcomePanelContentsObject, ButtonText, true);
        // All four button colours are shades of orange or black at low alpha, so the button stays
        // translucent over the black panel.
        CloseButton.SetColors(new Color(1f, 0.5f, 0f, 0.2f), new Color(1f, 0.5f, 0f, 0.5f), new Color(1f, 0.5f, 0f, 0.25f), new Color(0f, 0f, 0f, 0.25f));
        CloseButton.Clicked += CloseButton_Clicked;

        // The panel starts hidden; Open shows it.
        Close();
    }

    private void Update()
    {
        // The null check covers frames before initialization. activeSelf is checked on this
        // component's own object, not on WelcomePanel.
        if (CloseButton != null && gameObject.activeSelf)
        {
            // Time.time * 2 truncated and taken mod 4 steps through 0 to 3 every half second,
            // cycling every two seconds. At 1.6 s it gives 3, so the label reads ">>> HAVE YOUR
            // SAY <<<".
            var animSpeed = (int)(Time.time * 2) % 4;
            var text = "<b>";
            var idx = 0;
            while (idx < animSpeed)
            {
                text += ">";
                idx++;
            }
            text += " HAVE YOUR SAY ";
            idx = 0;
            while (idx < animSpeed)
            {
                text += "<";
                idx++;
            }
            text += "</b>";
            // The label is rebuilt and set on every frame, even when the arrow count has not
            // changed.
            CloseButton.SetText(text);
        }
    }

    public void Close() {
        WelcomePanel.SetActive(false);
    }
    public void Open() {
        Close();
        WelcomePanel.SetActive(true);
    }

    // Event handling

    private void CloseButton_Clicked(object sender, PointerEventData eventData)
    {
        // The survey opens in the platform's external handler for URLs, and the panel then hides
        // itself.
        Application.OpenURL("https://feedback.example/survey");
        Close();
    }
}
