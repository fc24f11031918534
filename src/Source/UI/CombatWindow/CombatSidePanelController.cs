/*
 * Builds and drives one side (attacker or defender) of a combat window: a fleet-leader card, an
 * optional commander card, a strength label, a row of participant cards and a block of modifier
 * text. Awake creates the child controls. InitializeCombatSidePanelController must then store the
 * side and lay the controls out; PositionControls also records StrengthTextRect. Set fills the
 * controls from a FleetView and keeps it in Fleet, which the ShowStrengthDamage coroutine reads
 * again. AddTacticEffects and ShowAddedTacticEffects each rewrite the modifier text.
 */
using System.Collections;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine;
using CombatResolution = Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;

internal class CombatSidePanelController : ExtendedBehaviour
{
	/// <summary>
	/// Total length of the floating damage number in seconds: it fades in over the first 0.1, stays
	/// fully visible until 0.4, then fades out over the last 0.1.
	/// </summary>
	private const float DamageAnimationTime = 0.5f;

	private static readonly Vector2 Spacing = new Vector2(8, 8);
	private static readonly Vector2 ModifierTextMargin = new Vector4(4, 4, 4, 4);
	
	private GameManager GameManager;
	/// <summary>
	/// Chooses which side's effect list and which damage value are shown, and whether the layout
	/// runs from the left or mirrored from the right.
	/// </summary>
	private bool IsAttacker;
	/// <summary>
	/// When true, the participants row lists the fleet's allies instead of its participants.
	/// </summary>
	private bool ShowAllyOrCommander;
	
	private RevisedCharacterCardController FleetLeaderCard;
	private RevisedCharacterCardController CommanderCard;
	private TextRenderer StrengthTextRenderer;
	/// <summary>
	/// Written by PositionControls and reused by ShowStrengthDamage as the starting rect for the
	/// floating damage number.
	/// </summary>
	private Rect StrengthTextRect;
	private CardRow ParticipantsRow;
	private TextRenderer ModifierTextRenderer;

	private TextRenderer AnimatedStrengthRenderer;
	private CanvasGroup AnimatedCanvasGroup;
	
	private FleetView Fleet;
	
	public CombatSidePanelController()
	{ } // Need because I am deriving and using the 'initializer' syntax.
	
	/// <summary>
	/// The commander card sits in the leader card's row, so only the leader height counts. Example:
	/// heights 100, 60 and 0 give 100 + 8 + 60 = 168; with modifier height 40 the result is 168 + 8
	/// + 40 = 216.
	/// </summary>
	public static float GetHeight(float fleetLeaderCardHeight, float participantCardHeight, float modifierTextHeight)
	{
		return fleetLeaderCardHeight + Spacing.y + participantCardHeight + (modifierTextHeight == 0 ? 0 : (Spacing.y + modifierTextHeight));
	}
	
	private void Awake()
	{
		// Awake only creates the children; they are initialized later, once a GameManager is
		// supplied.
		FleetLeaderCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
		CommanderCard = UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject);
		StrengthTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
		ParticipantsRow = UIFactory.CreateWithComponent<CardRow>(gameObject);
		ModifierTextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0, 0, 0, 0.5f));
		ModifierTextRenderer.margin = ModifierTextMargin;
		
		AnimatedStrengthRenderer = TextRenderer.CreateWithinContainer(gameObject);
		// The CanvasGroup lets the coroutine fade the whole animated label through a single alpha
		// value.
		AnimatedCanvasGroup = AnimatedStrengthRenderer.ContainerObject.AddComponent<CanvasGroup>();
	}
	
	public void InitializeCombatSidePanelController(GameManager gameManager, bool isAttacker, float width, float fleetLeaderCardHeight, float commanderCardHeight, float participantCardHeight, float modifierTextHeight, bool showAllyOrCommander = false)
	{
		GameManager = gameManager;
		IsAttacker = isAttacker;
		ShowAllyOrCommander = showAllyOrCommander;
		
		// PositionControls reads IsAttacker, so the fields must be assigned before this call.
		PositionControls(width, fleetLeaderCardHeight, commanderCardHeight, participantCardHeight, modifierTextHeight);
		FleetLeaderCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
		CommanderCard.InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
		StrengthTextRenderer.InitializeTextRenderer(GameManager, TextType.Positive, TMPro.TextAlignmentOptions.Center);
		AnimatedStrengthRenderer.InitializeTextRenderer(GameManager, TextType.Positive, TMPro.TextAlignmentOptions.Center);

		ParticipantsRow.InitializeCardRow(GameManager, IsAttacker, 6);
		ModifierTextRenderer.InitializeTextRenderer(GameManager, TextType.Generic, TMPro.TextAlignmentOptions.TopLeft);

		// Hidden until ShowStrengthDamage plays its animation.
		AnimatedStrengthRenderer.ContainerObject.SetActive(false);
	}
	
	public void Set(FleetView fleet, CombatResolution.Combat combat, bool updateStrength = true)
	{
		Fleet = fleet;
		FleetLeaderCard.SetCharacter(Fleet.Leader);
		// Hides the commander card when there is no commander or it is the same character as the
		// leader, so the leader is not shown twice.
		if (Fleet.Leader == Fleet.Commander || Fleet.Commander == null)
			CommanderCard.gameObject.SetActive(false);
		else
		{
			CommanderCard.gameObject.SetActive(true);
			CommanderCard.SetCharacter(Fleet.Commander);
		}
		
		if (ShowAllyOrCommander)
		{
			// The using block disposes the pooled list as soon as the row has been filled.
			using (PooledList<CharacterView> allies = Fleet.GetAllies(true))
				ParticipantsRow.Set(allies);
		}
		else
		{
			using (PooledList<CharacterView> participants = Fleet.GetParticipants(true))
				ParticipantsRow.Set(participants);
		}
		
		// When false, the strength label and tooltip keep their previous content;
		// ShowStrengthDamage refreshes them separately.
		if (updateStrength)
		{
			StrengthTextRenderer.SetText(LazyText.Get(Fleet.Strength));
			StrengthTextRenderer.SetBackingTooltipText(Fleet.ExplainStrength());
		}
		
		// The modifier text is rebuilt from scratch, so a null combat leaves it empty.
		LazyText modifierText = LazyText.Get();
		if (combat != null)
		{
			var effectList = IsAttacker ? combat.AttackerEffectList : combat.DefenderEffectList;
			for (int i = 0; i < effectList.Count; ++i)
				modifierText.Append(effectList[i], System.Environment.NewLine);
 		}
		ModifierTextRenderer.SetText(modifierText);
	}

	public IEnumerator ShowStrengthDamage(CombatRound round)
	{
		AnimatedStrengthRenderer.ContainerObject.SetActive(true);
		// Shows the damage dealt by the opposing side, i.e. what this fleet took: the attacker's
		// panel displays DefenderDamageDealt.
		AnimatedStrengthRenderer.SetText(LazyText.Get(IsAttacker ? round.DamageStep.DefenderDamageDealt : round.DamageStep.AttackerDamageDealt));

		// Reads Fleet.Strength as the animation starts, so the label shows whatever strength the
		// fleet holds at that moment.
		StrengthTextRenderer.SetText(LazyText.Get(Fleet.Strength));
		StrengthTextRenderer.SetBackingTooltipText(Fleet.ExplainStrength());

		// The bounds extents are half-sizes, so doubling gives the label's full height, which is
		// the total distance the number travels.
		float textHeight = StrengthTextRenderer.bounds.extents.y * 2f;
		float startTime = Time.time;

		while (Time.time < startTime + DamageAnimationTime)
		{
			// Example alpha values: 0.05 s gives 0.5, from 0.1 s to 0.4 s it is 1, and 0.45 s
			// gives 1 - 0.05 / 0.1 = 0.5.
			if (Time.time < (startTime + 0.1f))
				AnimatedCanvasGroup.alpha = (Time.time - startTime) / 0.1f;
			else if (Time.time > startTime + 0.4f)
				AnimatedCanvasGroup.alpha = 1 - (Time.time - (startTime + 0.4f)) / 0.1f;
			else
				AnimatedCanvasGroup.alpha = 1;

			// The offset grows linearly from 0 to one text height; at 0.25 s it is half the
			// height.
			float yOffset = textHeight * (Time.time - startTime) / DamageAnimationTime;
			UIFactory.SetPositionInFixedParent(AnimatedStrengthRenderer.ContainerObject, new Rect(StrengthTextRect.xMin, StrengthTextRect.yMin + yOffset, StrengthTextRect.width, StrengthTextRect.height));

			yield return null;
		}

		AnimatedStrengthRenderer.ContainerObject.SetActive(false);
	}
	
	public IEnumerator AddTacticEffects(Tactic tactic)
	{
		for (int i = 0; i < tactic.EffectList.Count; ++i)
		{
			// Each pass copies the text currently displayed and appends one effect, so the effects
			// appear one at a time, each with a beep and a delay.
			LazyText modifierText = ModifierTextRenderer.CloneText;
			modifierText.Append(tactic.EffectList[i], System.Environment.NewLine);
			ModifierTextRenderer.SetText(modifierText);
			
			MainManager.AudioManager.PlayEffect("shortbeep");
			yield return CombatWindowController.AnimatedTextDelay;
		}
	}
	
	/// <summary>
	/// Shows the combat's effects that are not excluded, then the tactic's effects that are neither
	/// already in that list nor excluded. Example: combat [A, B], tactic [B, C], exclude [A] gives
	/// B then C. A null combat yields empty text even if the tactic has effects.
	/// </summary>
	public void ShowAddedTacticEffects(CombatResolution.Combat combat, Tactic tactic, IList<ITacticEffect> excludeList)
	{
		LazyText modifierText = LazyText.Get();
		if (combat != null)
		{
			var effectList = IsAttacker ? combat.AttackerEffectList : combat.DefenderEffectList;

			for (int i = 0; i < effectList.Count; ++i)
			{
				bool excluded = false;
				for (int j = 0; j < excludeList.Count; ++j)
				{
					if (effectList[i] == excludeList[j])
						excluded = true;
				}

				if (!excluded)
					modifierText.Append(effectList[i], System.Environment.NewLine);
			}
			
			for (int i = 0; i < tactic.EffectList.Count; ++i)
			{
				bool effectIsApplied = false;
				for (int j = 0; j < effectList.Count; ++j)
				{
					if (tactic.EffectList[i] == effectList[j])
						effectIsApplied = true;
				}
				
				if (!effectIsApplied)
				{
					bool excluded = false;
					for (int j = 0; j < excludeList.Count; ++j)
					{
						if (tactic.EffectList[i] == excludeList[j])
							excluded = true;
					}
						
					if (!excluded)
						modifierText.Append(tactic.EffectList[i], System.Environment.NewLine);
				}
			}
		}
		ModifierTextRenderer.SetText(modifierText);
	}
	
	private void PositionControls(float width, float fleetLeaderCardHeight, float commanderCardHeight, float participantCardHeight, float modifierTextHeight)
	{
		// Every card width is its height times the card aspect ratio; cs is the size of the whole
		// panel.
		Vector2 cs = new Vector2(width, GetHeight(fleetLeaderCardHeight, participantCardHeight, modifierTextHeight));
		Vector2 flcs = new Vector2(fleetLeaderCardHeight * RevisedCharacterCardController.AspectRatio, fleetLeaderCardHeight);
		Vector2 ccs = new Vector2(commanderCardHeight * RevisedCharacterCardController.AspectRatio, commanderCardHeight);
		Vector2 pcs = new Vector2(participantCardHeight * RevisedCharacterCardController.AspectRatio, participantCardHeight);
		
		Rect modifierRect = new Rect(0, 0, cs.x, modifierTextHeight);
		UIFactory.SetPositionInFixedParent(ModifierTextRenderer.ContainerObject, modifierRect);

		// Starts the row at pcs.y - pcs.x and widens it by the same amount, so the right edge
		// stays at cs.x. Example: 90×60 cards give x = -30 and width cs.x + 30.
		Rect participantsRect = new Rect(-pcs.x + pcs.y, modifierTextHeight == 0 ? 0 : (modifierRect.yMax + Spacing.y), cs.x + pcs.x - pcs.y, participantCardHeight);
		UIFactory.SetPositionInFixedParent(ParticipantsRow.gameObject, participantsRect);
 		
		if (IsAttacker)
		{
			// Attacker layout runs left to right along the bottom row: leader card, then commander
			// card, then the strength label filling the rest. The label's space is reserved even
			// when the commander card is hidden.
			Rect flcRect = new Rect(flcs.y - flcs.x, cs.y - flcs.y, flcs.x, flcs.y);
			UIFactory.SetPositionInFixedParent(FleetLeaderCard.gameObject, flcRect);
			
			Rect ccRect = new Rect(flcRect.xMax + Spacing.x, flcRect.yMin, ccs.x, ccs.y);
			UIFactory.SetPositionInFixedParent(CommanderCard.gameObject, ccRect);
			
			StrengthTextRect = new Rect(ccRect.xMax + Spacing.x, flcRect.yMin, cs.x - ccRect.xMax - Spacing.x, fleetLeaderCardHeight);
			UIFactory.SetPositionInFixedParent(StrengthTextRenderer.ContainerObject, StrengthTextRect);
		}
		else
		{
			// Defender layout mirrors the attacker's: the leader card sits against the right edge,
			// the commander card to its left, and the strength label spans from x = 0 up to the
			// commander card.
			Rect flcRect = new Rect(cs.x - flcs.x, cs.y - flcs.y, flcs.x, flcs.y);
			UIFactory.SetPositionInFixedParent(FleetLeaderCard.gameObject, flcRect);
			
			Rect ccRect = new Rect(flcRect.xMin - Spacing.x - ccs.x, flcRect.yMin, ccs.x, ccs.y);
			UIFactory.SetPositionInFixedParent(CommanderCard.gameObject, ccRect);
			
			StrengthTextRect = new Rect(0, flcRect.yMin, ccRect.xMin - Spacing.x, fleetLeaderCardHeight);
			UIFactory.SetPositionInFixedParent(StrengthTextRenderer.ContainerObject, StrengthTextRect);
		}
	}
}
