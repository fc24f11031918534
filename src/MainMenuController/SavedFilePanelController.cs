/*
 * Builds one row of a saved-game list: a clickable block with the saved character's portrait, a
 * save-time caption and the faction flag, plus an optional trash-can icon beside it. Awake creates
 * the fixed child objects once, and InitializeSavedFilePanelController fills them from a
 * saved-game summary each time the panel is used. Clicks on the block and on the icon are passed
 * on through two public handlers, each raised with the panel's own game object as sender. Because
 * the panel is pooled, those handlers are cleared on release so that a reused panel starts with no
 * subscribers.
 */
using Telmetra.StarDynasties.Engine;
using static Telmetra.StarDynasties.Engine.GameLoader;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class SavedFilePanelController : PooledBehaviour
{
	public SavedGameSummary SavedGameSummary { get; private set; }
	public PointerEventHandler FileClicked;
	public PointerEventHandler FileDeleteRequesed;
	PortraitController Portrait;
	TextRenderer Text;
	Image FactionFlagBackground;
	Image FactionFlag;
	Image DeleteIconImage;

	void Awake()
	{
		name = "Saved File Panel";
		// The layout groups and stretch calls below work on a RectTransform, so one is added if
		// the object was created without it.
		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		var savedGameContainer = UIFactory.CreateEmpty("Saved Game Container", gameObject);
		gameObject.AddLayoutGroup<HorizontalLayoutGroup>();
		savedGameContainer.AddContentSizeFitter(horizontalFit: ContentSizeFitter.FitMode.PreferredSize);
		savedGameContainer.AddLayoutGroup<HorizontalLayoutGroup>(new RectOffset(2, 2, 2, 2));
		Portrait = MainManager.GlobalObjectPool.Get<PortraitController>(savedGameContainer);
		Portrait.LayoutElement.SetConcise(preferredWidth: 64, preferredHeight: 64);
		Text = TextRenderer.CreateWithinContainer(savedGameContainer, new Color(0, 0, 0, 0.5f));
		Text.ContainerLayoutElement.SetConcise(preferredWidth: 152, preferredHeight: 64);
		Text.margin = new Vector4(4, 4, 4, 4);
		Text.InitializeTextRenderer(null, TextType.Normal, TextAlignmentOptions.Left);
		Text.overflowMode = TextOverflowModes.Truncate;

		var factionFlag = UIFactory.CreateEmpty("Faction Flag", savedGameContainer);
		factionFlag.AddLayoutElement(preferredWidth: 64, preferredHeight: 64);
		FactionFlagBackground = factionFlag.AddComponent<Image>();
		var factionEmblemImage = UIFactory.CreateEmpty("Emblem", factionFlag);
		UIFactory.SetCustomStretch(factionEmblemImage, 0, 0, 1, 1);
		FactionFlag = factionEmblemImage.AddComponent<Image>();

		// A fully transparent image is stretched over the whole container, so the container is
		// covered by a UI graphic across its full area and not only over its children.
		var selectionCover = UIFactory.CreateEmpty("Image Cover", savedGameContainer);
		selectionCover.AddLayoutElement(true);
		UIFactory.SetCustomStretch(selectionCover, 0, 0, 1, 1);
		selectionCover.AddComponent<Image>().color = new Color(0, 0, 0, 0);
		savedGameContainer.AddComponent<PointerClickHandler>().PointerClicked +=
			FileDetails_Clicked;

		var deleteIconContainer = UIFactory.CreateEmpty("DeleteContainer", gameObject);
		deleteIconContainer.AddLayoutElement(32, 32);
		deleteIconContainer.AddLayoutGroup<VerticalLayoutGroup>(null,
			TextAnchor.LowerCenter, false, false, true, true);
		var deleteIcon = UIFactory.CreateEmpty("Delete Icon", deleteIconContainer);
		deleteIcon.AddLayoutElement(32, 32);
		DeleteIconImage = deleteIcon.AddComponent<Image>();
		DeleteIconImage.sprite = MainManager.ResourceManager.GetImage("trashcan");
		deleteIcon.AddComponent<PointerClickHandler>().PointerClicked += TrashCan_Clicked;
	}
	
	public void InitializeSavedFilePanelController(SavedGameSummary savedGameSummary, bool isShowingDynasty = false, bool showDeleteIcon = true)
	{
		SavedGameSummary = savedGameSummary;
		Portrait.InitializePortraitController();
		Portrait.SetPortrait(savedGameSummary.CharacterPortrait, null);
		// The caption has three lines: a heading that differs for dynasty view, then the weekday
		// name with a two-digit day and short month, then a 12-hour time with its AM/PM
		// designator.
		Text.SetText((((isShowingDynasty ? "<low>Last save:</low>\n" : "Saved On:\n") +savedGameSummary.SaveTime.ToString("dddd, dd MMM") + "\n" +
		              savedGameSummary.SaveTime.ToString("hh:mm tt"))).ToLazyText());
		// Background and emblem both come from the flag's primary colour, passed through Darken
		// and Brighten with the same 0.5 amount.
		FactionFlagBackground.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Darken(0.5f);
		FactionFlag.color = savedGameSummary.FactionFlag.PrimaryColor.ToColor().Brighten(0.5f);
		FactionFlag.sprite = MainManager.ResourceManager.GetImage(savedGameSummary.FactionFlag.EmblemID);
		// Rows can be shown without the trash can when deletion isn't offered; the icon's click
		// handler stays attached either way.
		if (showDeleteIcon)
		{
			DeleteIconImage.gameObject.SetActive(true);
		}
		else
		{
			DeleteIconImage.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Clearing the handlers stops a panel taken back from the pool from raising events to the
	/// subscribers of its previous use.
	/// </summary>
	public override void OnPoolRelease()
	{
		FileClicked = null;
		FileDeleteRequesed = null;
	}

	void FileDetails_Clicked(object sender, PointerEventData eventData)
	{
		if (FileClicked != null)
		{
			FileClicked(gameObject, eventData);
		}
	}

	void TrashCan_Clicked(object sender, PointerEventData eventData)
	{
		if (FileDeleteRequesed != null)
		{
			FileDeleteRequesed(gameObject, eventData);
		}
	}
}
