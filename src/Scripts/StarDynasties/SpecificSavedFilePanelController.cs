/*
 * Builds one row of a saved-game list: a character portrait, a text block with the save time and
 * game turn, a faction flag, an invisible cover that carries the tooltip, and an optional trash
 * icon. Awake builds this hierarchy once per object. InitializeSpecificSavedFilePanelController
 * then fills it from a SavedGameSummary each time the pooled panel is reused. Clicks on the
 * details and the trash icon are forwarded through FileClicked and FileDeleteRequesed with the
 * panel's gameObject as sender. OnPoolRelease drops both subscribers before the panel goes back to
 * the pool.
 */
using System;
using Telmetra.StarDynasties.Engine.Utility;
using static Telmetra.StarDynasties.Engine.GameLoader;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class SpecificSavedFilePanelController : PooledBehaviour {
    private PortraitController Portrait;
    private TextRenderer Text;
    private Image FactionFlagBackground;
    private Image FactionFlag;
    private Image ImageCover;
    private Image DeleteIconImage;
    private TooltipController TooltipController;

    public PointerEventHandler FileClicked;
    public PointerEventHandler FileDeleteRequesed;

    public SavedGameSummary SavedGameSummary { get; private set; }

    private void Awake() {
        name = "Specific Saved File Panel";
        // Layout components need a RectTransform, so one is added if the object lacks it.
        if (gameObject.GetComponent<RectTransform>() == null) {
            gameObject.AddComponent<RectTransform>();
        }

        TooltipController = gameObject.AddComponent<TooltipController>();

        GameObject containerObject = UIFactory.CreateEmpty("Saved Game Container", gameObject);
        // The root's horizontal layout places the details container and the delete icon side by
        // side.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, true, true, true);
        UIFactory.AddContentSizeFitter(containerObject, ContentSizeFitter.FitMode.PreferredSize, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(containerObject, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true);

        // Add Portrait
        Portrait = MainManager.GlobalObjectPool.Get<PortraitController>(containerObject);
        Portrait.LayoutElement.SetConcise(0f, 0f, 64f, 64f);

        // Add Label
        Text = TextRenderer.CreateWithinContainer(containerObject, new Color(0, 0, 0, 0.5f));
        Text.ContainerLayoutElement.SetConcise(0f, 0f, 152f, 64f);
        Text.margin = new Vector4(4f,4f,4f,4f);
        Text.InitializeTextRenderer(null, TextType.Paragrah, TMPro.TextAlignmentOptions.Left);
        // Truncate keeps long save text inside the fixed text box instead of overflowing it.
        Text.overflowMode = TextOverflowModes.Truncate;

        // Add faction flag
        GameObject FactionFlagBackgroundContainer = UIFactory.CreateEmpty("Faction Flag", containerObject);
        UIFactory.AddLayoutElement(FactionFlagBackgroundContainer, 0f, 0f, 64f, 64f);

        FactionFlagBackground = FactionFlagBackgroundContainer.AddComponent<Image>();

        GameObject FactionFlagContainer = UIFactory.CreateEmpty("Emblem", FactionFlagBackgroundContainer);
        // The emblem image is stretched over the background image, so the flag shows as a coloured
        // field with the emblem on top.
        UIFactory.SetCustomStretch(FactionFlagContainer);

        FactionFlag = FactionFlagContainer.AddComponent<Image>();

        // Add image cover
        GameObject imageCoverObject = UIFactory.CreateEmpty("Image Cover", containerObject);
        UIFactory.AddLayoutElement(imageCoverObject, true);
        UIFactory.SetCustomStretch(imageCoverObject);

        ImageCover = imageCoverObject.AddComponent<Image>();
        // The cover is fully transparent; it exists only as the tooltip target set in the
        // initializer.
        ImageCover.color = new Color(0f, 0f, 0f, 0f); // Set transparent

        // Add clicked handler
        PointerClickHandler pointerClickHandler = containerObject.AddComponent<PointerClickHandler>();
        // The handler sits on the details container only. The delete icon is a sibling under the
        // root, so clicking it does not also raise FileClicked.
        pointerClickHandler.PointerClicked += FileDetails_Clicked;

        // Add delete icon
        GameObject DeleteContainerObject = UIFactory.CreateEmpty("DeleteContainer", gameObject);
        UIFactory.AddLayoutElement(DeleteContainerObject, 32f, 32f);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(DeleteContainerObject, null, TextAnchor.LowerCenter, false, false);

        GameObject deleteIconObject = UIFactory.CreateEmpty("Delete Icon", DeleteContainerObject);
        UIFactory.AddLayoutElement(deleteIconObject, 32f, 32f);

        DeleteIconImage = deleteIconObject.AddComponent<Image>();
        DeleteIconImage.sprite = MainManager.ResourceManager.GetImage("trashcan");

        PointerClickHandler pointerClickHandler2 = deleteIconObject.AddComponent<PointerClickHandler>();
        pointerClickHandler2.PointerClicked += TrashCan_Clicked;
    }

    public void InitializeSpecificSavedFilePanelController(SavedGameSummary savedGameSummary, MainMenuController mainMenuController, bool showDeleteIcon = false) {
        SavedGameSummary = savedGameSummary;

        Portrait.InitializePortraitController();
        Portrait.SetPortrait(savedGameSummary.CharacterPortrait);

        // The same primary colour is darkened for the background and brightened for the emblem,
        // which keeps the two in contrast.
        FactionFlagBackground.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Darken(0.5f);
        FactionFlag.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Brighten(0.5f);
        FactionFlag.sprite = MainManager.ResourceManager.GetImage(savedGameSummary.FactionFlag.EmblemID);

        // This gives the day and date, such as "Monday, 05 Mar", then on the next line a 12-hour
        // time with AM/PM.
        LazyText lazyText = LazyText.Get(savedGameSummary.SaveTime.ToString("dddd, dd MMM"), Environment.NewLine, savedGameSummary.SaveTime.ToString("hh:mm tt"));
        if (MainManager.ResourceManager.SaveFileManager.IsAutosave(savedGameSummary)) {
            lazyText.Append(" <v>AUTOSAVE</v>");
        }

        // There are two turns per year, counted from year 2500, and month 6 or later is the second
        // half. Year 2500 month 3 gives 0*2 + 0 + 1 = 1; year 2501 month 7 gives 2 + 1 + 1 = 4.
        int turn = (savedGameSummary.WorldTime.Year - 2500) * 2 + (savedGameSummary.WorldTime.Month >= 6 ? 1 : 0) + 1;
        // The Early/Late split uses the same month-6 boundary as the turn number above.
        lazyText.Append(Environment.NewLine, "<low>Turn: </low><v>", turn, "</v> (<pv>", savedGameSummary.WorldTime.Month < 6 ? "Early " : "Late ", savedGameSummary.WorldTime.Year, "</pv>)");
        Text.SetText(lazyText);

        LazyText tooltipText = LazyText.Get();
        tooltipText.Append("Character: <v><indent=23em>", savedGameSummary.CharacterName,
            "</indent></v>" + Environment.NewLine + Environment.NewLine + "Faction: <v><indent=23em>", savedGameSummary.FactionName.UpperFirst(),
            "</indent></v>" + Environment.NewLine + Environment.NewLine + "Capital: <v><indent=23em>", savedGameSummary.CapitalSystemName, "</indent></v>");
        tooltipText.Append(Environment.NewLine, Environment.NewLine, "<low>", savedGameSummary.Version.ToString(), "</low>");
        // The tooltip is initialized again on every reuse, with the menu's tooltip canvas.
        TooltipController.InitializeTooltipController(mainMenuController.TooltipCanvasObject);
        TooltipController.SetTooltipText(ImageCover.gameObject, tooltipText);

        // The delete icon is hidden unless the caller asks for it, since showDeleteIcon defaults
        // to false.
        if (showDeleteIcon) {
            DeleteIconImage.gameObject.SetActive(true);
        } else {
            DeleteIconImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing the events stops a reused panel from firing the handlers of its previous owner.
    /// </summary>
    public override void OnPoolRelease() {
        FileClicked = null;
        FileDeleteRequesed = null;
    }

    private void FileDetails_Clicked(object sender, PointerEventData eventData) {
        if (FileClicked != null) {
            // The panel's gameObject is passed on as sender, rather than the click handler's own
            // sender.
            FileClicked.Invoke(gameObject, eventData);
        }
    }

    private void TrashCan_Clicked(object sender, PointerEventData eventData) {
        if (FileDeleteRequesed != null) {
            FileDeleteRequesed.Invoke(gameObject, eventData);
        }
    }
}
