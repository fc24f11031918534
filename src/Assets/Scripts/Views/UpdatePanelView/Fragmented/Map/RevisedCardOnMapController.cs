/*
 * Draws one character card that stays pinned to a map point. It stacks an effects row, a name
 * strip and a character card inside a 132×144 rect. Awake builds the layout, and
 * InitializeRevisedCardOnMapController must then supply GameManager before Set or the per-frame
 * Update runs. Set stores a world anchor and screen offset, looks up the character's emotional
 * impact in the update, and keeps only the moral outcomes and status events that belong to that
 * character. Update projects the anchor to the screen each frame and adds the offset.
 */
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

// Cards on the Map
internal class RevisedCardOnMapController : ExtendedBehaviour
{
	private GameManager GameManager;

	// Components:
	private CharacterCardController CharacterCard;
	private TextRenderer NameText;
	private GameObject EffectControlContainer;
	private CombinedOutcomeStatusEventControl EffectControl;

	// State:
	private Vector3 MapAnchor;
	private Vector2 ScreenOffset;

	// Layout:
	public const float CardHeight = 96;
	public const float CardWidth = 132;

	public const float NameHeight = 16;
	public const float EffectsHeight = 32;
	/// <summary>
	/// Height is the three stacked parts: 96 + 16 + 32 = 144.
	/// </summary>
	public const float Height = 144;

	public const float Width = 132;

	// Init
	private void Awake()
	{
		name = "Card on Map";

		// Makes sure the object has a RectTransform before the UIFactory sizing and positioning
		// calls below.
		if (GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		// Card
		{
			GameObject characterCardContainer = UIFactory.CreateEmpty("Character Card Container", gameObject);
			UIFactory.AddGeneralBackground(characterCardContainer);
			// The y offsets 0, 32 and 48 place the effects row, the name strip and the card one
			// after another without overlap.
			UIFactory.SetPositionInFixedParent(characterCardContainer, new Rect(
				0, EffectsHeight + NameHeight,
				CardWidth, CardHeight));

			CharacterCard = UIFactory.CreateWithComponent<CharacterCardController>("Character Card", characterCardContainer);
			UIFactory.SetCustomStretch(CharacterCard.gameObject, 0, 0, 1, 1);
		}

		// Name
		{
			GameObject nameTextContainer = UIFactory.CreateEmpty("Name Text Container", gameObject);
			UIFactory.AddGeneralBackground(nameTextContainer);
			UIFactory.SetPositionInFixedParent(nameTextContainer, new Rect(
				0, EffectsHeight,
				Width, NameHeight));

			NameText = TextRenderer.CreateWithinContainer(nameTextContainer);
			UIFactory.SetCustomStretch(NameText.ContainerObject, 0, 0, 1, 1);
		}

		// Effects
		{
			EffectControlContainer = UIFactory.CreateEmpty("Effect Control Container", gameObject);
			UIFactory.SetPositionInFixedParent(EffectControlContainer, new Rect(
				0, 0,
				Width, EffectsHeight));
			UIFactory.AddGeneralBackground(EffectControlContainer);

			EffectControl = UIFactory.CreateWithComponent<CombinedOutcomeStatusEventControl>("Effects", EffectControlContainer);
			UIFactory.SetCustomStretch(EffectControl.gameObject, 0, 0, 1, 1);
		}

		UIFactory.SetSize(gameObject, Width, Height);
	}

	public void InitializeRevisedCardOnMapController(GameManager gameManager)
	{
		GameManager = gameManager;

		CharacterCard.InitializeCharacterCardController(GameManager, true, true, true, true);
		NameText.InitializeTextRenderer(GameManager, TextType.Text, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.Inactive, Color.yellow);

		NameText.overflowMode = TMPro.TextOverflowModes.Ellipsis;
		// Width 132 matches the card's Width; NameHeight is passed as the second size.
		EffectControl.InitializeCombinedOutcomeStatusEventControl(gameManager, new Vector2(132, EffectsHeight), NameHeight, false, TokenRow.AlignmentType.Left);
	}

	private void Update()
	{
		// The card follows camera movement because the world anchor is projected again every
		// frame.
		Vector2 position = GameManager.MapCameraMovement.Camera.WorldToScreenPoint(MapAnchor);
		position += ScreenOffset;
		UIFactory.SetPositionFromBottomLeft(gameObject, position.x, position.y);
	}

	public void Set(
		CharacterView character,
		VisibleUpdate updateView,
		Vector3 mapAnchor,
		Vector2 screenOffset)
	{
		MapAnchor = mapAnchor;
		ScreenOffset = screenOffset;

		VisibleUpdate.CharacterEmotionalImpact characterEmotionalImpact = null;
		// Takes the first impact whose Character matches. The character must appear in
		// RelatedCharacterEmotionalImpactList, since the result is dereferenced right after the
		// loop.
		for (int j = 0; j < updateView.RelatedCharacterEmotionalImpactList.Count; j++)
		{
			if (updateView.RelatedCharacterEmotionalImpactList[j].Character == character)
			{
				characterEmotionalImpact = updateView.RelatedCharacterEmotionalImpactList[j];
				break;
			}
		}

		CharacterCard.SetCharacter(
			characterEmotionalImpact.Character,
			updateView == GameManager.UpdatePanelsManager.CurrentUpdate ? null : updateView.TimeOccurred,
			characterEmotionalImpact.AggregateHappiness,
			characterEmotionalImpact.InitialEmotions,
			true,
			true);

		NameText.SetText(character.GetName());

		var outcomes = updateView.MoralActOutcomeList;
		var statuses = updateView.StatusEventList;

		// The full list counts are upper bounds for the filtered lists. Both pooled lists are
		// disposed once EffectControl.Set returns.
		using (var pooledOutcomes = PooledList<MoralActOutcomeView>.Get(outcomes.Count))
		using (var pooledStatuses = PooledList<SocialStatusEventView>.Get(statuses.Count))
		{
			for (int i = 0; i < outcomes.Count; i++)
			{
				if (outcomes[i].Actor == character)
				{
					pooledOutcomes.Add(outcomes[i]);
				}
			}

			for (int i = 0; i < statuses.Count; i++)
			{
				if (statuses[i].Character == character)
				{
					pooledStatuses.Add(statuses[i]);
				}
			}

			EffectControl.Set(pooledOutcomes, pooledStatuses);
			// Hides the effects row when this character has neither outcomes nor status events.
			EffectControlContainer.SetActive(pooledOutcomes.Count > 0 || pooledStatuses.Count > 0);
		}

		// Positions the card at once instead of waiting for the next frame's Update.
		Update();
	}
}
