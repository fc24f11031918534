/*
 * Shows one character's name as a clickable label with a tooltip, by wrapping an EntityLabel
 * component that Awake adds to the same game object. Awake wires the tooltip and click callbacks,
 * and InitializeCharacterLabel must run before the label is used. SetCharacter stores the
 * character and redraws through UpdateContents.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using UnityEngine.EventSystems;

internal class CharacterLabel : GalaxyUpdateLinkedBehaviour
{
	private CharacterView Character;

	private EntityLabel EntityLabel;

	private void Awake()
	{
		name = "Character Label";

		if (gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}

		// Both callbacks read the Character field when they fire, so they follow later
		// SetCharacter calls without being rewired.
		EntityLabel = gameObject.AddComponent<EntityLabel>();
		EntityLabel.CreateTooltip = CreateTooltip;
		EntityLabel.PointerClicked = OnPointerClicked;
	}

	public void InitializeCharacterLabel(GameManager gameManager)
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]
		/// INITIAL THREADING CONTEXT ONLY

		InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

		EntityLabel.InitializeEntityLabel(gameManager, TextLinkMode.Active);
	}

	public void SetCharacter(CharacterView character)
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]
		/// [GALAXY-THREAD-AWARE]

		Character = character;
		UpdateContents();
	}

	public override void UpdateContents()
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]
		/// [GALAXY-THREAD-AWARE]

		if (Character == null)
		{
			// With no character the label gets an empty LazyText, which clears any earlier name.
			EntityLabel.SetText(LazyText.Get(), true);
		}
		else
		{
			EntityLabel.SetText(LazyText.Get(Character), true);
		}
	}

	private ExtendedBehaviour CreateTooltip()
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]

		var tooltipController = MainManager.GlobalObjectPool.Get<CharacterTooltipController>();
		tooltipController.InitializeCharacterTooltipController(GameManager);
		tooltipController.SetCharacter(Character);
		return tooltipController;
	}

	private void OnPointerClicked(PointerEventData eventData)
	{
		/// [MAIN THREAD-BOUND]
		/// [UNITY THREAD-BOUND]

		GameManager.EntityViewManager.HandleClick(Character, eventData);
	}
}
