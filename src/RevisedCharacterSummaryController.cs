/*
 * Lays out a character summary block 400 units wide and records the resulting Size for parents to
 * read. From the first row it stacks an optional skills bar with an importance button, a
 * separator, an entity state bar, then a row of flag column, portrait and data card. Awake creates
 * all children, InitializeRevisedCharacterSummaryController sizes them, and Set fills and
 * positions them for one character. The importance button cycles the character's importance
 * modifier and calls Set again to redraw.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class RevisedCharacterSummaryController : ExtendedBehaviour
{
	private static readonly float WindowWidth = 400f;

	private static readonly Vector4 Margin = new Vector4(10f, 4f, 10f, 10f);

	private static readonly Vector2 InnerSpacing = new Vector2(10f, 8f);

	/// <summary>
	/// 400 minus the 10-unit left and right margins, so 380.
	/// </summary>
	private static readonly float ContentWidth = WindowWidth - Margin.x - Margin.z;


	private static readonly Vector2 EntityBarSize = new Vector2(ContentWidth, 32f);

	private static readonly Vector2 FlagSize = new Vector2(32, 32f);

	private static readonly Vector4 FlagMargin = new Vector4(3f, 3f, 3f, 3f);

	private static readonly float FlagSpacing = 1f;

	/// <summary>
	/// Three-unit margins around four 32-unit flags with 1-unit gaps: 3 + 3 + 32 = 38 wide and 3 +
	/// 3 + 128 + 3 = 137 tall.
	/// </summary>
	public static readonly Vector2 FlagColumnSize = new Vector2(FlagMargin.x + FlagMargin.z + FlagSize.x, FlagMargin.y + FlagMargin.w + FlagSize.y * 4 + FlagSpacing * 3);

	/// <summary>
	/// Square and matching the flag column height, so 137 by 137.
	/// </summary>
	private static readonly Vector2 CharacterCardSize = new Vector2(FlagColumnSize.y, FlagColumnSize.y);

	private static readonly float DataCardBarHeight = 8f;

	private static readonly float DataCardTextHeight = 24f;

	/// <summary>
	/// Takes the width that remains: 400 - 10 - 10 - 10 - 38 - 137 = 195. That puts the flags at 10
	/// to 48, the portrait at 48 to 185, a 10-unit gap, and the data card at 195 to 390, ending at
	/// the right margin.
	/// </summary>
	private static readonly Vector2 DataCardSize = new Vector2(WindowWidth - InnerSpacing.x - Margin.x - Margin.z - FlagColumnSize.x - CharacterCardSize.x, FlagColumnSize.y);

	private static readonly Vector2 ImportanceButtonSize = new Vector2(24f, 24f);

	/// <summary>
	/// Valid only after Set, which computes it from the final layout.
	/// </summary>
	public Vector2 Size;

	private CharacterView Character;

	private CharacterSkillsBarController SkillsBar;

	private UnityEngine.UI.Image Seperator;

	private EntityStateBarControl StateBar;

	private EntityFlagsColumnController FlagsColumn;

	private DecoratedPortraitController CharacterCard;

	private CharacterSummaryDataController DataCard;

	private UnityEngine.UI.Image SkillsImportanceSeperator;

	private IconStyledButtonController ImportanceButton;
	private UnityEngine.UI.Image ImportanceSkewImage;

	private TooltipController TooltipController;

	private void Awake() 
	{
		base.name = "Character Summary";
		SkillsBar = UIFactory.CreateWithComponent<CharacterSkillsBarController>(base.gameObject);
		Seperator = UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Seperator", base.gameObject).SetConcise(ColorManager.HighlightSecondary, null);
		StateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(base.gameObject);
		FlagsColumn = UIFactory.CreateWithComponent<EntityFlagsColumnController>(base.gameObject);
		CharacterCard = UIFactory.CreateWithComponent<DecoratedPortraitController>(base.gameObject);
		DataCard = UIFactory.CreateWithComponent<CharacterSummaryDataController>(base.gameObject);
		SkillsImportanceSeperator = UIFactory.CreateWithComponent<UnityEngine.UI.Image>("Seperator", base.gameObject).SetConcise(ColorManager.HighlightSecondary, null);
		ImportanceButton = UIFactory.CreateWithComponent<IconStyledButtonController>(base.gameObject);
		ImportanceButton.Clicked += ImportanceButton_Clicked;
		ImportanceButton.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
		ImportanceSkewImage = UIFactory.CreateWithComponent<UnityEngine.UI.Image>(base.gameObject);
		ImportanceSkewImage.raycastTarget = false;

		TooltipController = UIFactory.CreateWithComponent<TooltipController>(null);
	}

	public void InitializeRevisedCharacterSummaryController(GameManager gameManager)
	{
		SkillsBar.InitializeCharacterSkillsBarController(gameManager);
		// Bar 380 by 32 with item height 32 and a fourth argument of 96.
		StateBar.InitializeEntityStateBarControl(gameManager, EntityBarSize, EntityBarSize.y, EntityBarSize.y * 3f);
		FlagsColumn.InitializeEntityFlagsColumnController(gameManager, FlagSize, FlagMargin, FlagSpacing);
		CharacterCard.InitializeDecoratedPortraitController(gameManager, false, true, true, false, false);
		DataCard.InitializeCharacterSummaryDataController(gameManager, DataCardSize, DataCardBarHeight, DataCardTextHeight);

		TooltipController.InitializeTooltipController(gameManager);
	}

	private void ImportanceButton_Clicked(object sender, PointerEventData eventData)
    {
        // Cycles 0 to 1 to 2 to -2 to -1 and back to 0; any other value resets to 0. Set is then
        // re-run so the skew image shows the new value.
        if (Character.ImportanceModifier == 0)
        {
			Character.ImportanceModifier = 1;
        }
        else if (Character.ImportanceModifier == 1)
        {
			Character.ImportanceModifier = 2;
		}
		else if (Character.ImportanceModifier == 2)
		{
			Character.ImportanceModifier = -2;
		}
		else if (Character.ImportanceModifier == -2)
		{
			Character.ImportanceModifier = -1;
		}
		else
		{
			Character.ImportanceModifier = 0;
		}
		Set(Character);
	}

	public void Set(CharacterView character)
	{
		Character = character;
		SkillsBar.Set(Character);
		StateBar.Set(Character);
		FlagsColumn.Set(Character);
		CharacterCard.Set(Character);
		DataCard.Set(Character);

		Rect stateRect;
		// The skills, separator and importance controls show only for a visible adult; otherwise
		// the state bar moves up to the top margin.
		if (Character.IsAdult && Character.IsVisible)
		{
			SkillsBar.gameObject.SetActive(true);
			// A player character's skills bar spans the full 380 units because no importance
			// button is shown; other characters use the bar's own width.
			Rect skillsRect = new Rect(Margin.x, Margin.y, Character.IsPlayerCharacter ? ContentWidth : CharacterSkillsBarController.Size.x, CharacterSkillsBarController.Size.y);
			UIFactory.SetPositionInFixedParent(SkillsBar.gameObject, skillsRect);

			// Seperator
			Seperator.gameObject.SetActive(true);
			// Half the 8-unit vertical spacing puts the separator 4 units past the skills bar.
			Rect seperatorRect = new Rect(Margin.x, skillsRect.yMax + InnerSpacing.y / 2f, ContentWidth, 1f);
			UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

			if (Character.IsPlayerCharacter)
			{
				// No Importance
				SkillsImportanceSeperator.gameObject.SetActive(false);
				ImportanceButton.gameObject.SetActive(false);
				ImportanceSkewImage.gameObject.SetActive(false);
			}
			else
			{
				// Seperator
				SkillsImportanceSeperator.gameObject.SetActive(true);
				// x = 380 - 24 - 5 + 10 = 361, 5 units left of the button.
				Rect skillsImportanceSeperatorRect = new Rect(ContentWidth - ImportanceButtonSize.x - InnerSpacing.x / 2f + Margin.x, skillsRect.yMin, 1f, skillsRect.height);
				UIFactory.SetPositionInFixedParent(SkillsImportanceSeperator.gameObject, skillsImportanceSeperatorRect);

				// Importance Button
				ImportanceButton.gameObject.SetActive(true);
				// x = 380 - 24 + 10 = 366, so the 24-unit button ends at 390, the right margin,
				// and sits 4 units past the start of the skills bar.
				Rect importanceButtonRect = new Rect(ContentWidth - ImportanceButtonSize.x + Margin.x, skillsRect.yMin + 4f, ImportanceButtonSize.x, ImportanceButtonSize.y);
				UIFactory.SetPositionInFixedParent(ImportanceButton.gameObject, importanceButtonRect);
				// Importance values 0 to 3 each map to their own icon; any other value, negatives
				// included, shows the highest icon.
				switch (Character.Importance)
				{
					case 0: ImportanceButton.Icon.sprite = MainManager.ResourceManager.GetImage("importance_lowest"); break;
					case 1: ImportanceButton.Icon.sprite = MainManager.ResourceManager.GetImage("importance_low"); break;
					case 2: ImportanceButton.Icon.sprite = MainManager.ResourceManager.GetImage("importance_medium"); break;
					case 3: ImportanceButton.Icon.sprite = MainManager.ResourceManager.GetImage("importance_high"); break;
					default: ImportanceButton.Icon.sprite = MainManager.ResourceManager.GetImage("importance_highest"); break;
				}
				TooltipController.SetTooltipText(ImportanceButton.gameObject, Character.ImportanceAnalysis);

				// Skew
				ImportanceSkewImage.gameObject.SetActive(true);
				// The skew image overlays the button's own rectangle.
				UIFactory.SetPositionInFixedParent(ImportanceSkewImage.gameObject, importanceButtonRect);
				switch (Character.ImportanceModifier)
				{
					// At modifier 0 the image becomes fully transparent but keeps its previous
					// sprite.
					case 0: ImportanceSkewImage.color = new Color(0f, 0f, 0f, 0f);  break;
					case 2: ImportanceSkewImage.color = ColorLibrary.Positive.ToColor(); ImportanceSkewImage.sprite = MainManager.ResourceManager.GetImage("change_increase_large"); break;
					case 1: ImportanceSkewImage.color = ColorLibrary.Positive.ToColor(); ImportanceSkewImage.sprite = MainManager.ResourceManager.GetImage("change_increase_small"); break;
					case -1: ImportanceSkewImage.color = ColorLibrary.Negative.ToColor(); ImportanceSkewImage.sprite = MainManager.ResourceManager.GetImage("change_decrease_small"); break;
					// -2, and any value outside -1 to 2, uses the large decrease arrow.
					default: ImportanceSkewImage.color = ColorLibrary.Negative.ToColor(); ImportanceSkewImage.sprite = MainManager.ResourceManager.GetImage("change_decrease_large"); break;
				}
				
			}

			// State Bar
			stateRect = new Rect(Margin.x, seperatorRect.yMax + InnerSpacing.y / 2f, ContentWidth, 32f);
			UIFactory.SetPositionInFixedParent(StateBar.gameObject, stateRect);
		}
		else
		{
			SkillsBar.gameObject.SetActive(false);
			Seperator.gameObject.SetActive(false);
			SkillsImportanceSeperator.gameObject.SetActive(false);
			ImportanceButton.gameObject.SetActive(false);
			ImportanceSkewImage.gameObject.SetActive(false);

			// State Bar
			stateRect = new Rect(Margin.x, Margin.y, ContentWidth, 32f);
			UIFactory.SetPositionInFixedParent(StateBar.gameObject, stateRect);
		}

		// One and a half spacings, 12 units, below the state bar.
		Rect flagColumnRect = new Rect(Margin.x, stateRect.yMax + InnerSpacing.y * 1.5f, FlagColumnSize.x, FlagColumnSize.y);
		UIFactory.SetPositionInFixedParent(FlagsColumn.gameObject, flagColumnRect);

		Rect characterCardRect = new Rect(flagColumnRect.xMax, flagColumnRect.yMin, CharacterCardSize.x, CharacterCardSize.y);
		UIFactory.SetPositionInFixedParent(CharacterCard.gameObject, characterCardRect);

		Rect dataCardRect = new Rect(characterCardRect.xMax + InnerSpacing.x, flagColumnRect.yMin, DataCardSize.x, DataCardSize.y);
		UIFactory.SetPositionInFixedParent(DataCard.gameObject, dataCardRect);

		// Width is 400 and height is the data card's far edge plus 10. Without skills the state
		// bar spans 4 to 36 and the flags 48 to 185, giving 400 by 195. With a skills bar of
		// height h the result is 400 by h + 204.
		Size = new Vector2(ContentWidth + Margin.x + Margin.z, dataCardRect.yMax + Margin.w);
	}
}
