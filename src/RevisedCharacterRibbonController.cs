/*
 * Shows a character as a horizontal ribbon. A portrait card sits on the left, sized to the card's
 * aspect ratio, and a data section to its right holds up to three optional stacked bands for name,
 * entity states and free text. ConfigureRibbon picks the bands and creates each bar once.
 * SetCharacter stores the character, contrast character and time and fills the bands, and
 * UpdateContents replays SetCharacter with the stored values. Size changes re-lay the card, the
 * data section and the state bar.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.States;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.UI;

internal class RevisedCharacterRibbonController : PooledGalaxyUpdateLinkedBehaviour
{
	private RevisedCharacterCardController CharacterCard;
	private GameObject DataSection;
	private TextRenderer NameBar;
	private TextRenderer TextBar;
	/// <summary>
	/// Bands in the order last passed to ConfigureRibbon; SetCharacter walks this list to decide
	/// what to fill.
	/// </summary>
	private List<CharacterRibbonSection> SectionList = new List<CharacterRibbonSection>();
	private List<IEntityState> StateList;
	private GameObject EntityStateBarContainer;
	private EntityStateBarControl EntityStateBar;

	private TooltipController TooltipController;

	private CharacterView CurrentCharacter;
	private CharacterView ContrastCharacter;
	private WorldTime AtTime;


	private static readonly Rect UnitRect = new Rect(0f, 0f, 1f, 1f);

	private void Awake()
    {
		CharacterCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(this.gameObject);
		DataSection = UIFactory.CreateEmpty(this.gameObject);
		TooltipController = gameObject.AddComponent<TooltipController>();
	}

	public void InitializeRevisedCharacterRibbonController(GameManager gameManager)
    {
		InitializePooledGalaxyUpdateLinkedBehaviour(gameManager, false);
		TooltipController.InitializeTooltipController(GameManager);
		CharacterCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
		// Any band list left from an earlier use is dropped, so ConfigureRibbon must be called
		// again before SetCharacter fills any band.
		SectionList.Clear();
    }


	protected void OnRectTransformDimensionsChange()
    {
		RectTransform rt = GetComponent<RectTransform>();
		// Card width follows the reference aspect ratio at the ribbon's height, and the data
		// section takes the rest after a 6-unit gap; in a ribbon 300 wide whose card comes out 45
		// wide, the data section starts at 51 and is 249 wide.
		float cardWidth = rt.rect.height * RevisedCharacterCardController.RefSize.x / RevisedCharacterCardController.RefSize.y;
		UIFactory.SetPositionInFixedParent(CharacterCard.gameObject, new Rect(0f, 0f, cardWidth, rt.rect.height));
		UIFactory.SetPositionInFixedParent(DataSection, new Rect(cardWidth + 6f, 0f, rt.rect.width - cardWidth - 6f, rt.rect.height));
		// The state bar is sized from its container, so it is laid out again here as well.
		RepositionStates();
	}

	public override void UpdateContents()
	{
		SetCharacter(CurrentCharacter, ContrastCharacter, AtTime);
	}



	public void ConfigureRibbon(params CharacterRibbonSection[] sections)
    {
		// Every existing bar is hidden first, so only the bands named in this call end up visible.
		SectionList.Clear();
		if (NameBar != null)
        {
			NameBar.ContainerObject.SetActive(false);
        }
		if (EntityStateBar != null)
        {
			EntityStateBar.gameObject.SetActive(false);
		}
		if (TextBar != null)
        {
			TextBar.ContainerObject.SetActive(false);
        }
		// Bands stack downward in normalized units from the top edge; Name, States, Text gives
		// name 0.75 to 1, states 0.375 to 0.75 and text 0 to 0.375.
		float y = 1f;
		for (int i = 0; i < sections.Length; i++)
        {
			if (sections[i] == CharacterRibbonSection.Name)
            {
				y -= 0.25f;
				if (NameBar == null)
                {
					NameBar = TextRenderer.CreateWithinContainer(DataSection, ColorManager.Background.SetAlpha(0.25f));
					// A bar's position is set only when it is first created; later calls
					// reactivate it where it was, whatever y is now.
					UIFactory.SetCustomStretch(NameBar.ContainerObject, UnitRect, new Rect(0f, y, 1f, 0.25f));
				}
				else
				{
					NameBar.ContainerObject.SetActive(true);
				}
				// The name renderer is re-initialized on every configuration, while the text
				// renderer below is initialized only when created.
				NameBar.InitializeTextRenderer(GameManager, TextType.HeaderNameFaded);
			}
			if (sections[i] == CharacterRibbonSection.States)
			{
				y -= 0.375f;
				if (EntityStateBar == null)
				{
					EntityStateBarContainer = UIFactory.CreateEmpty("Entity States Container", DataSection);
					EntityStateBarContainer.AddComponent<UnityEngine.UI.Image>().color = ColorManager.Background.SetAlpha(0.25f);
					UIFactory.SetCustomStretch(EntityStateBarContainer.gameObject, UnitRect, new Rect(0f, y, 1f, 0.375f));
					EntityStateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(EntityStateBarContainer);
				}
				else
                {
					EntityStateBar.gameObject.SetActive(true);
                }
			}
			if (sections[i] == CharacterRibbonSection.Text)
			{
				y -= 0.375f;
				if (TextBar == null)
				{
					TextBar = TextRenderer.CreateWithinContainer(DataSection, ColorManager.Background);
					UIFactory.SetCustomStretch(TextBar.ContainerObject, UnitRect, new Rect(0f, y, 1f, 0.375f));
					TextBar.InitializeTextRenderer(GameManager, TextType.FeedItemDescriptionShort);
					TextBar.margin = new Vector4(6f, 0f, 0f, 0f);
				}
				else
				{
					TextBar.ContainerObject.SetActive(true);
				}
			}
			// A section listed twice is added twice and moves y down twice.
			SectionList.Add(sections[i]);
		}
    }

	public void SetCharacter(CharacterView character, CharacterView contrastCharacter = null, WorldTime atTime = null)
	{
		// Stored so UpdateContents can repeat this call with the same arguments.
		CurrentCharacter = character;
		ContrastCharacter = contrastCharacter;
		AtTime = atTime;
		CharacterCard.Set(character, contrastCharacter, atTime);
		for (int i = 0; i < SectionList.Count; i++)
		{
			if (SectionList[i] == CharacterRibbonSection.Name)
			{
				// A visible character shows name plus age, the age only while alive; an invisible
				// one shows just the name. Character must be non-null whenever a Name band is
				// configured.
				if (character.IsVisible)
				{
					NameBar.SetText(LazyText.Get(character, character.IsAlive ? (", Age: " + character.AgeInYears) : string.Empty));
				}
				else
				{
					NameBar.SetText(LazyText.Get(character));
				}
			}
			else if (SectionList[i] == CharacterRibbonSection.States)
			{
				// The Text band is not filled here; callers fill it through SetText.
				RepositionStates();
			}
		}
	}

	public void SetText(LazyText text)
    {
		// Does nothing until a Text band has been configured at least once.
		if (TextBar != null)
        {
			TextBar.SetText(text);
        }
    }

	private void RepositionStates()
	{
		// Skipped while no States band is active.
		if (EntityStateBar != null && EntityStateBar.gameObject.activeSelf)
		{
			float x = EntityStateBarContainer.GetComponent<RectTransform>().rect.width;
			float y = EntityStateBarContainer.GetComponent<RectTransform>().rect.height;
			// The bar is inset 4 units at top and bottom; a container 30 tall gives a bar 22 tall
			// at y 4, initialized with item height 22 and a fourth argument of 88, four times that
			// height.
			UIFactory.SetPositionInFixedParent(EntityStateBar.gameObject, new Rect(0f, 4f, x, y - 8f));
			EntityStateBar.InitializeEntityStateBarControl(GameManager, new Vector2(x, y - 8f), y - 8f, (y - 8f) * 4f);
			EntityStateBar.Set(CurrentCharacter, AtTime);
		}
	}
}
