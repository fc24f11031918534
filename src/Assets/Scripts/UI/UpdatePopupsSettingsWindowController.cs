/*
 * Shows a settings window with three Less/Normal/More dropdowns tied to the galaxy view's kin,
 * house-member and overall importance modifiers. Awake builds three label-and-dropdown rows plus
 * an intro text and fixes the window size. InitializeUpdatePopupsSettingsWindowController selects
 * each dropdown from the current modifier. Each change handler maps the chosen option back to a
 * modifier, stores it on the galaxy view and refreshes the left panel when one exists.
 */
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using UnityEngine;

namespace Assets.Scripts.UI
{
	class UpdatePopupsSettingsWindowController : TopLevelWindowController
	{
		private static readonly Vector2 DropdownSize = new Vector2(100, 32);
		private static readonly Vector2 LabelSize = new Vector2(140, 32);
		private static readonly Vector4 LabelMargin = new Vector4(4, 4, 4, 4);
		private static readonly Vector2 Spacing = new Vector2(0, 8);
		private static readonly float IntroHeight = 96;
		/// <summary>
		/// The width is the label, the dropdown, the horizontal spacing and two Margin components
		/// from the base window; the height is fixed at 310 whatever the rows need.
		/// </summary>
		private static readonly Vector2 Size = new Vector2(LabelSize.x + DropdownSize.x + Spacing.x + Margin.x + Margin.y, 310);
		/// <summary>
		/// The order of this list defines the stored values: index minus one gives Less = -1,
		/// Normal = 0 and More = 1, so reordering it changes what every dropdown writes.
		/// </summary>
		private static readonly List<string> OptionList = new List<string>() { "Less", "Normal", "More" };

		private DropdownController OverallDropdown;
		private DropdownController HouseDropdown;
		private DropdownController RelationshipsDropdown;

		protected override void Awake()
		{
			base.Awake();
			SetTitle("Event Popups Settings");
			IsDarkBackground = true;

			// row 1
			TextRenderer relationshipsLabelContainer = TextRenderer.CreateWithinContainer(Content);
			// The rows stack 8 pixels apart from the top: row 1 at 0–32, row 2 at 40–72, row 3 at
			// 80–112, and the intro text at 120–216.
			Rect relationshipsLabelRect = new Rect(0, 0, LabelSize.x, LabelSize.y);
			UIFactory.SetPositionInFixedParent(relationshipsLabelContainer.ContainerObject, relationshipsLabelRect);
			relationshipsLabelContainer.InitializeTextRenderer(textType: TextType.Regular, textAlignmentOptions: TMPro.TextAlignmentOptions.Right, text: LazyText.Get("Relatives:"));
			relationshipsLabelContainer.margin = LabelMargin;

			RelationshipsDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
			RelationshipsDropdown.SetValues(OptionList);

			// Each dropdown sits Spacing.x (0) to the right of its label, so it runs from x = 140
			// to 240 on its label's row.
			Rect relationshipsScrollRect = new Rect(relationshipsLabelRect.xMax + Spacing.x, relationshipsLabelRect.yMin, DropdownSize.x, DropdownSize.y);
			UIFactory.SetPositionInFixedParent(RelationshipsDropdown.gameObject, relationshipsScrollRect);

			RelationshipsDropdown.ValueChanged += RelationshipsDropdown_ValueChanged;

			// row 2
			TextRenderer houseMembersLabelContainer = TextRenderer.CreateWithinContainer(Content);
			Rect houseMembersLabelRect = new Rect(relationshipsLabelRect.xMin, relationshipsLabelRect.yMax + Spacing.y, LabelSize.x, LabelSize.y);
			UIFactory.SetPositionInFixedParent(houseMembersLabelContainer.ContainerObject, houseMembersLabelRect);
			houseMembersLabelContainer.InitializeTextRenderer(textType: TextType.Regular, textAlignmentOptions: TMPro.TextAlignmentOptions.Right, text: LazyText.Get("House Members:"));
			houseMembersLabelContainer.margin = LabelMargin;

			HouseDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
			HouseDropdown.SetValues(OptionList);

			Rect houseScrollRect = new Rect(houseMembersLabelRect.xMax + Spacing.x, houseMembersLabelRect.yMin, DropdownSize.x, DropdownSize.y);
			UIFactory.SetPositionInFixedParent(HouseDropdown.gameObject, houseScrollRect);

			HouseDropdown.ValueChanged += HouseDropdown_ValueChanged;

			// row 3
			TextRenderer overallLabelContainer = TextRenderer.CreateWithinContainer(Content);
			Rect overallLabelRect = new Rect(houseMembersLabelRect.xMin, houseMembersLabelRect.yMax + Spacing.y, LabelSize.x, LabelSize.y);
			UIFactory.SetPositionInFixedParent(overallLabelContainer.ContainerObject, overallLabelRect);
			overallLabelContainer.InitializeTextRenderer(textType: TextType.Regular, textAlignmentOptions: TMPro.TextAlignmentOptions.Right, text: LazyText.Get("Overall:"));
			overallLabelContainer.margin = LabelMargin;

			OverallDropdown = UIFactory.CreateWithComponent<DropdownController>(Content);
			OverallDropdown.SetValues(OptionList);

			Rect overallScrollRect = new Rect(overallLabelRect.xMax + Spacing.x, overallLabelRect.yMin, DropdownSize.x, DropdownSize.y);
			UIFactory.SetPositionInFixedParent(OverallDropdown.gameObject, overallScrollRect);

			OverallDropdown.ValueChanged += OverallDropdown_ValueChanged;

			// intro text
			TextRenderer textContainer = TextRenderer.CreateWithinContainer(Content);
			// The intro text spans the content width less the horizontal margins, with a fixed
			// 96-pixel height.
			Rect textRect = new Rect(0, overallLabelRect.yMax + Spacing.y, Size.x - Margin.x - Margin.z, IntroHeight);
			UIFactory.SetPositionInFixedParent(textContainer.ContainerObject, textRect);
			textContainer.InitializeTextRenderer(textType: TextType.Small, textAlignmentOptions: TMPro.TextAlignmentOptions.Center, text: LazyText.Get("You can configure the game to see more or less event popups. You can also configure it to see more or less popups that are associated with a particular kind of character."));
			textContainer.margin = LabelMargin;

			// The size is applied after all children are placed, because they use fixed-parent
			// positions inside Content.
			UIFactory.SetSize(gameObject, Size);
		}

		public void InitializeUpdatePopupsSettingsWindowController(GameManager gameManager)
		{
			InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

			// Adding 1 turns a modifier of -1..1 into a list index of 0..2; for example, a
			// HouseMembersImportanceModifier of 1 selects "More".
			OverallDropdown.Value = gameManager.Game.GalaxyView.OverallImportanceModifier + 1;
			HouseDropdown.Value = gameManager.Game.GalaxyView.HouseMembersImportanceModifier + 1;
			RelationshipsDropdown.Value = gameManager.Game.GalaxyView.KinImportanceModifier + 1;
		}

		private void OverallDropdown_ValueChanged(string obj)
		{
			// This is the inverse of the initialisation mapping: "Less" is index 0, which is
			// stored as -1.
			int newVal = OptionList.IndexOf(obj) - 1;
			GameManager.Game.GalaxyView.OverallImportanceModifier = newVal;

			// The left panel is refreshed so the new importance setting shows at once; the refresh
			// is skipped when no left panel exists.
			if (GameManager.PanelManager.LeftPanelController != null)
				(GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
		}

		private void HouseDropdown_ValueChanged(string obj)
		{
			int newVal = OptionList.IndexOf(obj) - 1;
			GameManager.Game.GalaxyView.HouseMembersImportanceModifier = newVal;

			if (GameManager.PanelManager.LeftPanelController != null)
				(GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
		}

		private void RelationshipsDropdown_ValueChanged(string obj)
		{
			int newVal = OptionList.IndexOf(obj) - 1;
			GameManager.Game.GalaxyView.KinImportanceModifier = newVal;

			if (GameManager.PanelManager.LeftPanelController != null)
				(GameManager.PanelManager.LeftPanelController as FixedEntityPanel).UpdateContents();
		}
	}
}
