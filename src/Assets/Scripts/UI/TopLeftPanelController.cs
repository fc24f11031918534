/*
 * Builds and refreshes the fixed top-left panel: three buttons that open popup windows, wealth and
 * vassal counters with tooltips, the player character's card and a label beneath it. Awake creates
 * each child and places it at one of the precomputed static rects.
 * InitializeTopLeftPanelController must then be called with the game manager to initialise those
 * children and fill them the first time. UpdateContents rereads the galaxy view on each call, and
 * the button handlers open their windows on the main canvas only while the game is static.
 */
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI
{
	/// <summary>
	/// Represents the top pane of the panel on the left side that is always there.
	/// </summary>
	class TopLeftPanelController : GalaxyUpdateLinkedBehaviour
	{
		/// <summary>
		/// The card is three quarters of the character card's reference size, and every row is 12
		/// pixels narrower than the card so that it shares one inner width.
		/// </summary>
		private static readonly Vector2 PCCardSize = CharacterCardController.RefSize * 0.75f;
		private static readonly float InnerWidth = PCCardSize.x - 12;
		/// <summary>
		/// The label height equals the tiny font's minimum pixel height, so it holds exactly one
		/// line of tiny text.
		/// </summary>
		private static readonly Vector2 YouLabelSize = new Vector2(InnerWidth, TextRenderer.FontConfigMap[TextType.Tiny].MinimumPixelHeight);
		private static readonly Vector2 LabelButtonSize = new Vector2(InnerWidth, 24);
		private const float Margin = 4;
		private const float Spacing = 2;

		/// <summary>
		/// The height is the sum of the stacked layout below: two margins, five gaps, four 24-pixel
		/// rows (three buttons plus the wealth and vassals row), the card and the label.
		/// </summary>
		public static readonly Vector2 PanelSize = new Vector2(Margin * 2 + InnerWidth, Margin * 2 + Spacing * 5 + LabelButtonSize.y * 4 + PCCardSize.y + YouLabelSize.y);
		public static readonly Vector2 PanelWithoutVictorySize = new Vector2(Margin * 2 + InnerWidth, Margin * 2 + Spacing * 5 + LabelButtonSize.y * 4 + PCCardSize.y + YouLabelSize.y);

		/// <summary>
		/// The rects are chained from the top down, each starting Spacing below the previous one's
		/// yMax. Moving or resizing an earlier rect shifts every later one, and PanelSize has to
		/// change to match.
		/// </summary>
		private static readonly Rect VictoryButtonRect = new Rect(Margin, Margin, LabelButtonSize.x, LabelButtonSize.y);
		private static readonly Rect KnownSecretsButtonRect = new Rect(Margin, VictoryButtonRect.yMax + Spacing, LabelButtonSize.x, LabelButtonSize.y);
		private static readonly Rect ContactsButtonRect = new Rect(Margin, KnownSecretsButtonRect.yMax + Spacing, LabelButtonSize.x, LabelButtonSize.y);
		/// <summary>
		/// The row is split in two: each box is half the width minus Spacing, and the vassals box
		/// starts at half plus Spacing. That leaves a 2 × Spacing = 4 pixel gap, and the vassals
		/// box's right edge lines up with the buttons at Margin + InnerWidth.
		/// </summary>
		public static readonly Rect WealthBoxRect = new Rect(Margin, ContactsButtonRect.yMax + Spacing, LabelButtonSize.x / 2 - Spacing, LabelButtonSize.y);
		public static readonly Rect VassalsBoxRect = new Rect(Margin + LabelButtonSize.x / 2 + Spacing, ContactsButtonRect.yMax + Spacing, LabelButtonSize.x / 2 - Spacing, LabelButtonSize.y);
		public static readonly Rect PCCardRect = new Rect(Margin, WealthBoxRect.yMax + Spacing, PCCardSize.x, PCCardSize.y);
		public static readonly Rect YouLabelRect = new Rect(Margin, PCCardRect.yMax + Spacing, YouLabelSize.x, YouLabelSize.y);

		private TextRenderer YouLabel;
		private CharacterCardController PCCard;
		private TextRenderer WealthBox;
		private TextRenderer VassalsBox;
		private TooltipController TooltipController;
		private ButtonController VictoryButton;

		private void Awake()
		{
			name = "Top Left Control";

			UIFactory.AddGeneralBackground(gameObject);
			// The prototype UI anchors the panel bottom-left at a 416-pixel offset and sets the
			// size separately; every other UI type pins it to the top-left corner at full panel
			// size.
			if (Settings.UIType != Settings.UITypeSetting.Prototype)
				UIFactory.SetPositionFromTopLeft(gameObject, 0, 0, PanelSize.x, PanelSize.y);
			else
			{
				UIFactory.SetPositionFromBottomLeft(gameObject, 416, 0);
				UIFactory.SetSize(gameObject, PanelSize);
			}

			TooltipController = gameObject.AddComponent<TooltipController>();

			YouLabel = TextRenderer.CreateWithinContainer(gameObject);
			UIFactory.SetPositionInFixedParent(YouLabel.ContainerObject, YouLabelRect);
			// "You" is only the initial text; UpdateContents replaces it with the galaxy date.
			YouLabel.InitializeTextRenderer(textType: TextType.Tiny, textAlignmentOptions: TMPro.TextAlignmentOptions.Center, text: LazyText.Get("You"));

			PCCard = UIFactory.CreateWithComponent<CharacterCardController>(gameObject);
			UIFactory.SetPositionInFixedParent(PCCard.gameObject, PCCardRect);

			WealthBox = TextRenderer.CreateWithinContainer(gameObject, UIFactory._TextBackgroundColor);
			UIFactory.SetPositionInFixedParent(WealthBox.ContainerObject, WealthBoxRect);

			VassalsBox = TextRenderer.CreateWithinContainer(gameObject, UIFactory._TextBackgroundColor);
			UIFactory.SetPositionInFixedParent(VassalsBox.ContainerObject, VassalsBoxRect);

			ButtonController ContactsButton, KnownSecretsButton;

			// Contacts Button
			ContactsButton = UIFactory.CreateEmpty(gameObject).AddComponent<ButtonController>();
			UIFactory.SetPositionInFixedParent(ContactsButton.gameObject, ContactsButtonRect);
			ContactsButton.SetText("Contacts");
			ContactsButton.Clicked += ContactsButton_Clicked;

			// Secrets Button
			KnownSecretsButton = UIFactory.CreateEmpty(gameObject).AddComponent<ButtonController>();
			UIFactory.SetPositionInFixedParent(KnownSecretsButton.gameObject, KnownSecretsButtonRect);
			KnownSecretsButton.SetText("Known Secrets");
			KnownSecretsButton.Clicked += KnownSecretsButton_Clicked;

			VictoryButton = UIFactory.CreateWithComponent<ButtonController>(gameObject);
			UIFactory.SetPositionInFixedParent(VictoryButton.gameObject, VictoryButtonRect);
			VictoryButton.SetText("Victory Progress");
			VictoryButton.Clicked += VictoryButton_Clicked;
		}


		/// <summary>
		/// This must run after Awake, because it initialises the children Awake created. It ends
		/// with UpdateContents so the panel is filled before the first galaxy update.
		/// </summary>
		public void InitializeTopLeftPanelController(GameManager gameManager)
		{
			InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

			// The base initialisation runs first, and these calls read the GameManager property
			// rather than the parameter.
			PCCard.InitializeCharacterCardController(GameManager, false);
			TooltipController.InitializeTooltipController(GameManager);

			// This label's tooltip is fixed, so it is set once here; the wealth and vassal
			// tooltips depend on current values and are rebuilt in UpdateContents.
			TooltipController.SetTooltipText(YouLabel.ContainerObject, LazyText.Get("You play as the character who is the head of your house.  If that character changes, through illness or death, you will continue playing as the character that takes over the house.", Environment.NewLine, Environment.NewLine).AppendInColor(UIFactory._TextLinkColor, "Click the portrait for more detail"));

			WealthBox.InitializeTextRenderer(gameManager, textAlignmentOptions: TMPro.TextAlignmentOptions.Center);
			VassalsBox.InitializeTextRenderer(gameManager, textAlignmentOptions: TMPro.TextAlignmentOptions.Center);

			UpdateContents();
		}

		public override void UpdateContents()
		{
			// The "y" standard format gives the year-month pattern of the galaxy date.
			YouLabel.SetText(LazyText.Get(GameManager.Game.GalaxyView.DateTime.ToString("y")));

			PCCard.SetCharacter(GameManager.Game.GalaxyView.PlayerCharacter);

			// Floor before the cast rounds toward negative infinity: 12.7 becomes 12 and -0.3
			// becomes -1. The box and the tooltip show the same number.
			int wealth = (int)Math.Floor(GameManager.Game.GalaxyView.PlayerCharacter.Wealth);

			WealthBox.SetText(LazyText.Get("<size=150%><voffset=-0.25em>", GalaxyView.MoneyIconElement, "</voffset></size>  <v>" + wealth.ToString() + "</v>"));
			TooltipController.SetTooltipText(WealthBox.ContainerObject, LazyText.Get("Money: ").AppendColorCoded(wealth).Append(Environment.NewLine, Environment.NewLine, "The amount of money you have available to spend on actions and mercenaries.  Money is generated through your house economy at the start of each turn."));

			// Without a player faction, the vassals box and its tooltip are left untouched and
			// keep whatever they held before.
			if (GameManager.Game.GalaxyView.PlayerFaction != null)
			{
				int numVassals = GameManager.Game.GalaxyView.PlayerFaction.NumVassals;
				int maxVassals = GameManager.Game.GalaxyView.PlayerFaction.MaxVassals;
				// The tag is "pv" below the maximum, "nv" above it and "v" when equal. The same
				// tag wraps the count in both the box and the tooltip.
				string colorCode;
				if (numVassals < maxVassals)
					colorCode = "pv";
				else if (numVassals > maxVassals)
					colorCode = "nv";
				else
					colorCode = "v";

				VassalsBox.SetText(LazyText.Get("<size=150%><voffset=-0.25em>", new SimpleTextElement("Vassals", new SimpleImageRef("icon_vassals", Telmetra.StarDynasties.Engine.Utility.RGBColors.Teal)), "</voffset></size>  <" + colorCode + ">" + numVassals + "/" + maxVassals + "</" + colorCode + ">"));
				LazyText tooltipText;
				{
					tooltipText = LazyText.Get("Vassals: <" + colorCode + ">" + numVassals + "/" + maxVassals + "</" + colorCode + ">" + Environment.NewLine + Environment.NewLine +
						"Count of your direct vassals (i.e. rulers in your faction, and leaders in your league), and the maximum you can have without penalty." + Environment.NewLine + Environment.NewLine +
						"If you exceed the maximum, the administration of your empire will stress you and your house, resulting in " + (GameManager.Game.IsInStoryMode ? "less time to act" : "a personal AP penalty") +
						" and a tax income penalty." + Environment.NewLine + Environment.NewLine + "Requirements for Maximum Vassals of:");
					// The loop lists tiers from max(5, max-2) to max+2, with tier 5 needing
					// nothing and tier i needing i × 15 admin; the current maximum is wrapped in
					// pv. For a maximum of 8 it shows 6:90, 7:105, 8:120 (highlighted), 9:135 and
					// 10:150. For a maximum of 5 it shows 5: None (highlighted), 6:90 and 7:105.
					// For a maximum of 2 or less the range is empty.
					for (int i = Math.Max(5, maxVassals - 2); i <= maxVassals + 2; i++)
					{
						if (i == 5)
						{
							if (maxVassals == i)
								tooltipText.Append(Environment.NewLine + "  <pv>" + i + ": None</pv>");
							else
								tooltipText.Append(Environment.NewLine + "  " + i + ": None");
						}
						else if (maxVassals == i)
						{
							tooltipText.Append(Environment.NewLine + "  <pv>" + i + ": " + (i * 15) + " Admin (recent average)</pv>");
						}
						else
						{
							tooltipText.Append(Environment.NewLine + "  " + i + ": " + (i * 15) + " Admin (recent average)");
						}
					}
				}
				TooltipController.SetTooltipText(VassalsBox.ContainerObject, tooltipText);
			}

			// Nothing in this class reactivates the button, so once hidden it stays hidden.
			if (GameManager.Game.IsNoLongerWinnable)
				VictoryButton.gameObject.SetActive(false);
		}

		private void ContactsButton_Clicked(object arg1, PointerEventData arg2)
		{
			// Clicks are ignored unless the game is static. Each accepted click creates a new
			// contacts panel on the main canvas.
			if (GameManager.Game.IsStatic)
			{
				var popup = UIFactory.CreateWithComponent<ContactsPanelController>(GameManager.MainUICanvas);
				popup.InitializeContactsPanelController(GameManager);
			}
		}

		private void KnownSecretsButton_Clicked(object arg1, PointerEventData arg2)
		{
			if (GameManager.Game.IsStatic)
			{
				var popup = UIFactory.CreateWithComponent<AllKnownSecretsPanelController>(GameManager.MainUICanvas);
				popup.InitializeAllKnownSecretsPanelController(GameManager);
			}
		}

		private void VictoryButton_Clicked(object sender, PointerEventData eventData)
		{
			if (GameManager.Game.IsStatic)
			{
				var popup = UIFactory.CreateWithComponent<VictoryPanelController>(GameManager.MainUICanvas);
				popup.InitializeVictoryPanelController(GameManager);
			}
		}
	}
}
