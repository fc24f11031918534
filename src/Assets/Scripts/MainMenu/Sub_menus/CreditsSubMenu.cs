/*
 * Builds a hidden credits panel: a title, plus a scroll view whose content holds the text of
 * Config/credits.txt, read once when the panel is initialized. Open shows the panel, jumps the
 * scroll view to the top and records the time. FixedUpdate then waits two seconds and moves the
 * view down by a small step on each fixed tick until it reaches the end.
 */
using System;
using System.Linq;
using System.IO;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

class CreditsSubMenuController : SubMenuController
{
    GameObject CreditsMenu;
    TextRenderer CreditsMenuTitle;
    TextRenderer CreditsText;
    ScrollViewController CreditsTextScrollView;

    /// <summary>
    /// Holds Time.fixedTime from the last Open call, so FixedUpdate can measure the two-second
    /// pause against it.
    /// </summary>
    float OpenTime;

    public CreditsSubMenuController()
    {

    }

    public void InitializeCreditsSubMenuController(
        GameObject menuContainer,
        MainMenuController mainMenuController
    )
    {
        CreditsMenu = UIFactory.CreateEmpty("Credits Sub Menu", menuContainer);
        CreditsMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, type: Image.Type.Sliced);
        CreditsMenu.AddComponent<LayoutElement>().SetConcise(flexibleWidth: 0.0f, preferredWidth: 680);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(CreditsMenu, childAlignment: TextAnchor.MiddleCenter, spacing: 0);

        var contents = UIFactory.CreateEmpty("Credits Sub Menu Contents", CreditsMenu);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(contents, childAlignment: TextAnchor.UpperLeft, spacing: 0);
        UIFactory.AddContentSizeFitter(contents, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        CreditsMenuTitle = TextRenderer.CreateWithinContainer(contents);
        CreditsMenuTitle.InitializeTextRenderer(null, TextType.BigBold, TMPro.TextAlignmentOptions.Center, LazyText.Get("CREDITS"));
        CreditsMenuTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);

        CreditsTextScrollView = ScrollViewController.Create(contents);
        CreditsTextScrollView.SetBorderColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
        var sv_colorBlock = new ColorBlock
        {
            normalColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            highlightedColor = new Color(1.0f, 0.5f, 0.0f, 0.5f),
            pressedColor = new Color(1.0f, 0.5f, 0.0f, 0.25f),
            disabledColor = new Color(0.0f, 0.0f, 0.0f, 0.25f),
            colorMultiplier = 1
        };
        CreditsTextScrollView.SetScrollBarColors(sv_colorBlock, new Color(1.0f, 0.5f, 0.5f, 0.2f));
        CreditsTextScrollView.gameObject.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
        var scrollBarContainerLayoutElement = CreditsTextScrollView.gameObject.AddComponent<LayoutElement>();
        scrollBarContainerLayoutElement.preferredHeight = 500;
        // These large flexible values let the scroll view take almost all the spare space that the
        // vertical layout hands out.
        scrollBarContainerLayoutElement.flexibleWidth = 1000.0f;
        scrollBarContainerLayoutElement.flexibleHeight = 1000.0f;


        var textContainer = UIFactory.CreateEmpty("Content");
        var textContainerTransform = (RectTransform)textContainer.transform;
        // Anchored across the top edge with a top-left pivot, so extra height added by the size
        // fitter grows the content downward from the top of the view.
        textContainerTransform.anchorMin = new Vector2(0.0f, 1.0f);
        textContainerTransform.anchorMax = new Vector2(1.0f, 1.0f);
        textContainerTransform.pivot = new Vector2(0.0f, 1.0f);
        textContainerTransform.offsetMin = new Vector2(0.0f, 0.0f);
        textContainerTransform.offsetMax = new Vector2(0.0f, 0.0f);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(textContainer, new RectOffset(4, 4, 4, 4), childAlignment: TextAnchor.UpperLeft, spacing: 0);

        CreditsText = UIFactory.CreateWithComponent<TextRenderer>(textContainer);
        CreditsText.margin = new Vector4(8, 8, 8, 8);
        // File.ReadAllText resolves the path against the working directory and throws if the file
        // is missing, which stops the panel from being built.
        CreditsText.InitializeTextRenderer(null, TextType.SmallNonBold, TMPro.TextAlignmentOptions.Top, LazyText.Get(File.ReadAllText("Config/credits.txt")));

        CreditsTextScrollView.SetContents(textContainer);
        UIFactory.SetCustomStretch(textContainer, 0.0f, 0.0f, 1.0f, 1.0f);
        // Preferred-height fitting makes the content exactly as tall as the text, and that height
        // sets how far the view can scroll.
        UIFactory.AddContentSizeFitter(textContainer, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

        Close();
    }

    void FixedUpdate()
    {
        if(Time.fixedTime - OpenTime > 2.0f)
        {
            // Moves the vertical position 0.001 toward 0 on each tick, clamped to the range 0 to
            // 1. At the default 0.02 s fixed step, going from 1 to 0 takes 1000 ticks, which is 20
            // seconds after the two-second pause.
            CreditsTextScrollView.SetPosition(0.0f, Math.Max(0.0f, Math.Min(1.0f, CreditsTextScrollView.VerticalPosition - 0.001f)));
        }
    }

    public void Open()
    {
        CreditsMenu.SetActive(true);
        // Resets the scroll to the top before OpenTime is stored, so each opening restarts the
        // pause and the scroll from the beginning.
        CreditsTextScrollView.SetPositionTopLeft();
        OpenTime = Time.fixedTime;
    }

    internal void Close()
    {
        CreditsMenu.SetActive(false);
    }
}
