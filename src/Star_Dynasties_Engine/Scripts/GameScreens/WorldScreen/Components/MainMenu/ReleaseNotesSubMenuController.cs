/*
 * Reads a release-notes text file once per type and splits it into parallel lists of version
 * labels and note texts. It then builds two panels: a version chooser with one button per list
 * entry, and a notes view with a title, a scrolling text area and an OK button. Picking a version
 * fills the notes view from the lists at the same index and shows it. Open shows only the chooser,
 * and OpenLast goes straight to entry 0. Close hides both panels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class ReleaseNotesSubMenuController : SubMenuController
{
    /// <summary>
    /// Runs once before first use of the type, and static field initialisers run before its body,
    /// so the two lists exist here even though they are declared at the end of the class. Any
    /// exception is swallowed; for example, a missing file throws before anything is added, which
    /// leaves both lists empty and the chooser with no buttons.
    /// </summary>
    static ReleaseNotesSubMenuController()
    {
        try
        {
            string releaseNotesText;
            using (var sr = new StreamReader("Config/releasenotes.txt"))
                releaseNotesText = sr.ReadToEnd();
            // Entry 0 is the current build: its label is the running version, and its text is
            // everything before the "Earlier Versions" marker.
            var indexOfEarlierVersions = releaseNotesText.IndexOf("Earlier Versions");
            ChangeLogVersionList.Add(Main.Version.ToString());
            ChangeLogContentList.Add(Environment.NewLine + Environment.NewLine + releaseNotesText.Substring(0, indexOfEarlierVersions));

            var matches = Regex.Matches(
                releaseNotesText, @"\n([0-9]+[.][0-9]+[.][0-9]+[.][0-9]+[^\s]*)[\s]*(.*?)----",
                RegexOptions.Singleline);
            for (var i = 0; i < matches.Count; ++i)
            {
                ChangeLogVersionList.Add(matches[i].Groups[1].Value);
                ChangeLogContentList.Add(Environment.NewLine + Environment.NewLine + matches[i].Groups[2].Value);
            }
        }
        catch
        {
        }
    }

    public ReleaseNotesSubMenuController()
    {
    }

    public void InitializeReleaseNotesSubMenuController(GameObject menu, MainMenuController mainMenuController)
    {
        ChooseLogMenu = UIFactory.CreateEmpty("Choose Release Notes Sub Menu", menu);
        ChooseLogMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        ChooseLogMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 340);
        ChooseLogMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0);

        var chooseLogMenuContents = UIFactory.CreateEmpty("Choose Release Notes Menu Contents", ChooseLogMenu);
        chooseLogMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0);
        UIFactory.AddContentSizeFitter(chooseLogMenuContents);
        var chooseLogMenuTitle = TextRenderer.CreateWithinContainer(chooseLogMenuContents);
        chooseLogMenuTitle.InitializeTextRenderer(null, TextType.Heading, TextAlignmentOptions.Center,
            "CHOOSE VERSION".ToLazyText());
        chooseLogMenuTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);
        ChooseLogScrollView = ScrollViewController.Create(chooseLogMenuContents);
        ChooseLogScrollView.SetBorderColor(new Color(0, 0, 0, 0));
        var colorBlock = new ColorBlock
        {
            normalColor = new Color(1, 0.5f, 0, 0.5f),
            highlightedColor = new Color(1, 0.5f, 0, 0.5f),
            pressedColor = new Color(1, 0.5f, 0, 0.25f),
            disabledColor = new Color(0, 0, 0, 0.25f),
            colorMultiplier = 1
        };
        // This scroll view's own background is made fully transparent, while the notes view
        // further down uses half-transparent black.
        ChooseLogScrollView.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        ChooseLogScrollView.SetScrollBarColors(colorBlock, new Color(1, 0.5f, 0.5f, 0.2f));
        ChooseLogScrollView.gameObject.AddLayoutElement(0.0f, 0.0f, 0.0f, 500.0f, 0.0f, 0.0f);

        var chooseLogMenuScrollViewContents = UIFactory.CreateEmpty("Loadable Logs");
        UIFactory.AddContentSizeFitter(chooseLogMenuScrollViewContents,
            horizontalFit: ContentSizeFitter.FitMode.PreferredSize);
        chooseLogMenuScrollViewContents.AddLayoutGroup<VerticalLayoutGroup>(new RectOffset(2, 2, 2, 2),
            TextAnchor.UpperLeft, true, false, true, true, 4);
        for (var i = 0; i < ChangeLogVersionList.Count; ++i)
        {
            // The loop variable is shared across iterations, so each lambda needs its own copy;
            // capturing i directly would pass ChangeLogVersionList.Count to every button.
            var index = i;
            GameObject buttonWrapper = UIFactory.CreateEmpty("Button Wrapper", chooseLogMenuScrollViewContents);
            buttonWrapper.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0);
            var button = MainMenuController.AddButton(buttonWrapper, ChangeLogVersionList[i]);
            button.GetComponent<LayoutElement>().SetConcise(318, 32, 318, 32, 0, 0);
            button.Clicked +=
                (o, e) => { LogButton_Clicked(index); };
        }

        ChooseLogScrollView.SetContents(chooseLogMenuScrollViewContents);

        SubMenu = UIFactory.CreateEmpty("Release Notes Sub Menu", menu);
        SubMenu.AddComponent<Image>().SetConcise(Color.black, UIFactory._BorderSprite, null, Image.Type.Sliced);
        SubMenu.AddComponent<LayoutElement>().SetConcise(preferredWidth: 680);
        SubMenu.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.MiddleCenter, true, true, true, true, 0);

        var subMenuContents = UIFactory.CreateEmpty("Release Notes Menu Contents", SubMenu);
        subMenuContents.AddLayoutGroup<VerticalLayoutGroup>(null, TextAnchor.UpperLeft, true, true, true, true, 0);
        UIFactory.AddContentSizeFitter(subMenuContents);
        SubMenuTitle = TextRenderer.CreateWithinContainer(subMenuContents);
        SubMenuTitle.InitializeTextRenderer(null, TextType.Heading, TextAlignmentOptions.Center,
            ("RELEASE NOTES (" + Main.Version + ")").ToLazyText());
        SubMenuTitle.ContainerLayoutElement.SetConcise(preferredHeight: 32);
        ReleaseNoteScrollView = ScrollViewController.Create(subMenuContents);
        ReleaseNoteScrollView.SetBorderColor(new Color(0, 0, 0, 0));
        ReleaseNoteScrollView.SetScrollBarColors(colorBlock, new Color(1, 0.5f, 0.5f, 0.2f));
        ReleaseNoteScrollView.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        var scrollViewLayoutElement = ReleaseNoteScrollView.gameObject.AddComponent<LayoutElement>();
        scrollViewLayoutElement.preferredHeight = 500.0f;
        scrollViewLayoutElement.flexibleWidth = 1000.0f;
        scrollViewLayoutElement.flexibleHeight = 1000.0f;

        var content = UIFactory.CreateEmpty("Content");
        // The content is anchored to the top edge, stretched across the width, with its pivot at
        // the top-left, so growth from the size fitter extends downward from the top of the scroll
        // area.
        content.Rect().anchorMin = new Vector2(0f, 1f);
        content.Rect().anchorMax = new Vector2(1f, 1f);
        content.Rect().pivot = new Vector2(0f, 1f);
        content.Rect().offsetMin = new Vector2(0f, 0f);
        content.Rect().offsetMax = new Vector2(0f, 0f);
        content.AddLayoutGroup<VerticalLayoutGroup>(new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, true, true, true, true, 0);
        ReleaseNotesText = UIFactory.CreateWithComponent<TextRenderer>(content);
        ReleaseNotesText.margin = new Vector4(8, 8, 8, 8);
        ReleaseNotesText
            .InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Left);
        ReleaseNoteScrollView.SetContents(content);
        UIFactory.SetCustomStretch(content, 0, 0, 1, 1);
        UIFactory.AddContentSizeFitter(content);

        var closeButton = MainMenuController.AddButton(subMenuContents, "OK");
        closeButton.Clicked += CloseButton_Clicked;
        Close();
    }

    /// <summary>
    /// Fills the notes view for one list index and shows it, without hiding the chooser. The scroll
    /// view is reset to the top-left so that a long note viewed earlier does not leave the new one
    /// scrolled part-way down.
    /// </summary>
    private void LogButton_Clicked(int index)
    {
        SubMenu.SetActive(true);
        SubMenuTitle.InitializeTextRenderer(null, TextType.Heading, TextAlignmentOptions.Center,
            ("RELEASE NOTES (" + ChangeLogVersionList[index] + ")").ToLazyText());
        ReleaseNotesText.SetText(ChangeLogContentList[index]);
        ReleaseNoteScrollView.SetPositionTopLeft();
    }

    public void Close()
    {
        ChooseLogMenu.SetActive(false);
        SubMenu.SetActive(false);
    }
    
    /// <summary>
    /// Closing first means the notes view is hidden whenever the chooser is opened.
    /// </summary>
    public void Open()
    {
        Close();
        ChooseLogMenu.SetActive(true);
    }
    
    /// <summary>
    /// Shows the notes for entry 0, the current version parsed ahead of the "Earlier Versions"
    /// marker, with the chooser left hidden.
    /// </summary>
    public void OpenLast()
    {
        Close();
        LogButton_Clicked(0);
    }

    private void CloseButton_Clicked(object sender, PointerEventData eventData) => Close();

    /// <summary>
    /// Parallel lists shared by all instances: index i of one list is the label for index i of the
    /// other, and both are filled only by the static constructor.
    /// </summary>
    private static readonly List<string> ChangeLogVersionList = new List<string>();
    private static readonly List<string> ChangeLogContentList = new List<string>();
    private GameObject ChooseLogMenu;
    private GameObject SubMenu;
    private ScrollViewController ChooseLogScrollView;
    private ScrollViewController ReleaseNoteScrollView;
    private TextRenderer SubMenuTitle;
    private TextRenderer ReleaseNotesText;
}
