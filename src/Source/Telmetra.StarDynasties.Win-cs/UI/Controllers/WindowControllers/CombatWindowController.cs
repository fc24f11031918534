/*
 * Shows a combat as a modal window that follows a combat resolution's events and lets the player
 * pick tactics and step through each round. Every engine event arrives at a small _QueueAction
 * handler, which only defers the real handler onto MainManager.ActionQueue; the real handler then
 * refreshes the side panels, the tactic panels and the scrolling text log. Control runs
 * CombatStarted, then RoundStarting, then PlayerSelectTacticRequested, then the player's choice
 * back to the round, then RoundCompleted, whose coroutine animates the counter, damage and
 * post-damage steps. CombatFinished ends the sequence. CurrentCombat, CurrentRound, the shared
 * Text log and State carry progress between these handlers, and State decides what the OK button
 * advances.
 */
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Combat;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.House;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal class CombatWindowController : TopLevelWindowController
{
	/// <summary>
	/// Shared, reusable wait objects, so the coroutines yield the same instance each time instead
	/// of allocating a new WaitForSeconds per pause.
	/// </summary>
	public static readonly WaitForSeconds StartNextRoundDelay = new WaitForSeconds(1f);
	public static readonly WaitForSeconds AnimatedTextDelay = new WaitForSeconds(0.5f);
	public static readonly WaitForSeconds RollDelay = new WaitForSeconds(1f);
	public static readonly WaitForSeconds DamageDelay = new WaitForSeconds(1f);

	/// <summary>
	/// Card and text heights are passed to both side panels at initialization and also feed the
	/// static side panel size below.
	/// </summary>
	private const float FleetLeaderCardHeight = 96;
	private const float CommanderCardHeight = 64;
	private const float ParticipantCardHeight = 48;
	private const float ModifierTextHeight = 100;
	/// <summary>
	/// Battle sounds play a 2 second slice of the clip, fading in over the first 0.25 s and out
	/// over the last 0.25 s.
	/// </summary>
	private const float BattleSoundsDuration = 2;
	private const float BattleSoundsFadeDuration = 0.25f;

	/// <summary>
	/// Static initializers run in textual order, so SidePanelSize must stay above Size, and Size
	/// above ContentsSize, which read it.
	/// </summary>
	private static readonly Vector2 SidePanelSize = new Vector2(400, CombatSidePanelController.GetHeight(FleetLeaderCardHeight, ParticipantCardHeight, ModifierTextHeight));
	/// <summary>
	/// Window width fits two 400-wide side panels with a 10 unit gap between them plus the left and
	/// right margins; with zero margins this gives 400 * 2 + 10 = 810.
	/// </summary>
	private static readonly Vector2 Size = new Vector2(SidePanelSize.x * 2 + 10 + Margin.x + Margin.z, 720);
    private static readonly Vector2 ContentsSize = GetContentsSize(Size);

    private ScrollViewController ScrollTextView;
	private TextRenderer TextBox;
	/// <summary>
	/// Combat log shared by every round of the current combat; it is disposed and replaced when a
	/// new combat starts.
	/// </summary>
	private LazyText Text;

	private CombatResolution.Combat CurrentCombat;
	private CombatRound CurrentRound;

	/// <summary>
	/// True from CombatStarted until the player confirms the finished combat with OK.
	/// </summary>
	public bool IsInCombat { get; private set; }
    private System.Random Random = new System.Random();
    /// <summary>
    /// Tells OnOKButtonClicked which step to advance: start a round, finish a round, or close the
    /// combat.
    /// </summary>
    private CombatState State;

	private AudioSource BattleSoundsAudioSource;

	enum CombatState
	{
		StartingRound,
		FinishingRound,
		Finished
	}

	private CombatSidePanelController LeftSidePanel;
	private CombatSidePanelController RightSidePanel;

	private ChooseTacticPanelController LeftTacticPanel;
	private ChooseTacticPanelController RightTacticPanel;

	/// <summary>
	/// ShowDamage loops i from 0 to this count and casts i to Vessel, so the enum's values need to
	/// run contiguously from zero.
	/// </summary>
	private static int NumVesselType = Enum.GetValues(typeof(Vessel)).Length;

	/// <summary>
	/// Used by HideForUpdates to make the window invisible and click-through; each queued handler
	/// restores it.
	/// </summary>
	private CanvasGroup CanvasGroup;

	public CombatWindowController() : base() { }

	/// <summary>
	/// Builds the layout: the top row holds the left tactic panel, the text log and the right
	/// tactic panel, each a third of the width, and the bottom holds the attacker and defender side
	/// panels.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		CanvasGroup = this.gameObject.AddComponent<CanvasGroup>();
		HasHeaderCloseButton = false;
        HasCloseButton = false;
        SuppressesOtherTopWindows = true;

        SetTitle("Combat");

        UIFactory.SetSize(gameObject, Size);

		var backgroundImageContainer = UIFactory.CreateEmpty("Background", Content);
		UIFactory.SetCustomStretch(backgroundImageContainer, 0, 0, 1f, 1f);
		backgroundImageContainer.AddComponent<RectMask2D>();
		var backgroundImage = UIFactory.CreateWithComponent<Image>("Background Image", backgroundImageContainer);
		backgroundImage.SetConcise(new Color(1f, 1f, 1f, BattleSoundsFadeDuration), MainManager.ResourceManager.GetImage("spacebattle"));
		// The background keeps a 16:9 ratio at the full contents height and is centered at the
		// top; the RectMask2D on its container clips whatever overflows. For example, a height of
		// 540 gives a width of 960.
		var imageSize = new Vector2(ContentsSize.y * 16 / 9, ContentsSize.y);
		UIFactory.SetSize(backgroundImage.gameObject, imageSize);
		UIFactory.SetPositionFromTopMiddle(backgroundImage.gameObject, 0, 0);

		//Left Tactic Panel
		LeftTacticPanel = UIFactory.CreateWithComponent<ChooseTacticPanelController>(Content);
		LeftTacticPanel.TacticSelected += ChooseTacticPanel_TacticSelected;
		// Subtracting two spacings before dividing by three lets three columns and two gaps fill
		// the width exactly; the height leaves room for the side panel row plus one spacing below.
		var tacticPanelRect = new Rect(0, 0, (ContentsSize.x - StandardSpacing.x * 2) / 3, ContentsSize.y - SidePanelSize.y - StandardSpacing.y);
		UIFactory.SetPositionInFixedParent(LeftTacticPanel.gameObject, tacticPanelRect);

		//Combat Round Text Log
		var textLogRect = new Rect(tacticPanelRect.xMax + StandardSpacing.x, 0, tacticPanelRect.width, tacticPanelRect.height);
		// A translucent black image behind the log, sharing its rect, because the scroll view
		// itself is given fully transparent colors.
		var textLogContainer = UIFactory.CreateWithComponent<Image>(Content);
		textLogContainer.color = new Color(0, 0, 0, 0.5f);
		UIFactory.SetPositionInFixedParent(textLogContainer.gameObject, textLogRect);

		ScrollTextView = ScrollViewController.Create(Content);
		ScrollTextView.SetBackgroundColor(new Color(0, 0, 0, 0));
		ScrollTextView.SetBorderColor(new Color(0, 0, 0, 0));
		var colorBlock = new ColorBlock
		{
			normalColor = ColorManager.HighlightSecondary,
			highlightedColor = ColorManager.HighlightSecondary,
			pressedColor = ColorManager.HighlightSecondary.Darken(0.5f),
			disabledColor = ColorManager.Disabled,
			colorMultiplier = 1.0f,
		};
		ScrollTextView.SetScrollBarColors(colorBlock, new Color(0, 0, 0, 1f));

		UIFactory.SetPositionInFixedParent(ScrollTextView.gameObject, textLogRect);
		// The log content is anchored to the top edge, stretched horizontally and pivoted at the
		// top-left, so added text grows it downward; the content size fitter below sets its height
		// to the text's preferred height, which is what gives the scroll view something to scroll.
		var ScrollTextViewContentsContainer = UIFactory.CreateEmpty("Content", null);
		var ScrollTextViewContentsContainerRect = (RectTransform)ScrollTextViewContentsContainer.transform;
		ScrollTextViewContentsContainerRect.anchorMin = new Vector2(0f, 1f);
		ScrollTextViewContentsContainerRect.anchorMax = new Vector2(1f, 1f);
		ScrollTextViewContentsContainerRect.pivot = new Vector2(0f, 1f);
		ScrollTextViewContentsContainerRect.offsetMin = new Vector2(0, 0);
		ScrollTextViewContentsContainerRect.offsetMax = new Vector2(0, 0);
		UIFactory.AddLayoutGroup<VerticalLayoutGroup>(ScrollTextViewContentsContainer, new RectOffset(6, 6, 6, 6), TextAnchor.UpperLeft, true, true, true, true);

		TextBox = UIFactory.CreateWithComponent<TextRenderer>(ScrollTextViewContentsContainer);
		ScrollTextView.SetContents(ScrollTextViewContentsContainer);
		UIFactory.SetCustomStretch(ScrollTextViewContentsContainer, 0, 0, 1f, 1f);
		UIFactory.AddContentSizeFitter(ScrollTextViewContentsContainer, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);

		//Right Tactic Panel
		RightTacticPanel = UIFactory.CreateWithComponent<ChooseTacticPanelController>(Content);
		RightTacticPanel.TacticSelected += ChooseTacticPanel_TacticSelected;
		// Placed one spacing to the right of the text log, with the same width and height as the
		// left tactic panel.
		var tacticPanelRightRect = new Rect(textLogRect.xMax + StandardSpacing.x, 0, tacticPanelRect.width, ContentsSize.y - SidePanelSize.y - StandardSpacing.y);
		UIFactory.SetPositionInFixedParent(RightTacticPanel.gameObject, tacticPanelRightRect);

		//Left Combat Side Panel
		LeftSidePanel = UIFactory.CreateWithComponent<CombatSidePanelController>(Content);
		// Both side panels sit at the bottom of the content: the left one at x 0 and the right one
		// flush with the right edge.
		var leftSideRect = new Rect(0, ContentSize.y - SidePanelSize.y, SidePanelSize.x, SidePanelSize.y);
		UIFactory.SetPositionInFixedParent(LeftSidePanel.gameObject, leftSideRect);

		//Right Combat Side Panel
		RightSidePanel = UIFactory.CreateWithComponent<CombatSidePanelController>(Content);
		var rightSideRect = new Rect(ContentSize.x - SidePanelSize.x, ContentSize.y - SidePanelSize.y, SidePanelSize.x, SidePanelSize.y);
		UIFactory.SetPositionInFixedParent(RightSidePanel.gameObject, rightSideRect);

		// A dedicated source, so PlayBattleSounds can fade its volume without touching other
		// effects.
		BattleSoundsAudioSource = this.gameObject.AddComponent<AudioSource>();
		BattleSoundsAudioSource.volume = Settings.Audio_EffectsVolume;
	}

	/// <summary>
	/// Detaches from the current round and combat so their later events no longer reach this
	/// window, then drops both references.
	/// </summary>
	private void OnDisable()
	{
		if (CurrentRound != null)
		{
			CurrentRound.PlayerSelectTacticRequested -= Round_PlayerSelectTacticRequested_QueueAction;
			CurrentRound.RoundCompleted -= Round_RoundCompleted_QueueAction;
			CurrentRound = null;
		}
		if (CurrentCombat != null)
		{
			CurrentCombat.RoundStarting -= Combat_RoundStarting_QueueAction;
			CurrentCombat.CombatFinished -= Combat_CombatFinished_QueueAction;
			CurrentCombat = null;
		}
	}

	/// <summary>
	/// Removes the CombatStarted subscription added in InitializeCombatWindowController; otherwise
	/// the galaxy view would keep calling into a destroyed window.
	/// </summary>
	protected override void OnDestroy()
	{
		GameManager.Game.GalaxyView.CombatResolution.CombatStarted -= CombatResolution_CombatStarted_QueueAction;
		base.OnDestroy();
	}

	/// <summary>
	/// Must run after Awake, because it initializes the text renderer and panels that Awake
	/// created. Its CombatStarted subscription is the window's only entry point into a combat.
	/// </summary>
	public void InitializeCombatWindowController(GameManager gameManager)
	{
		InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);

		TextBox.InitializeTextRenderer(GameManager, TextType.Normal, TextAlignmentOptions.TopLeft, null, TextLinkMode.Active);

		LeftSidePanel.InitializeCombatSidePanelController(GameManager, true, SidePanelSize.x, FleetLeaderCardHeight, CommanderCardHeight, ParticipantCardHeight, ModifierTextHeight);
		RightSidePanel.InitializeCombatSidePanelController(GameManager, false, SidePanelSize.x, FleetLeaderCardHeight, CommanderCardHeight, ParticipantCardHeight, ModifierTextHeight);

		LeftTacticPanel.InitializeChooseTacticPanelController(true);
		RightTacticPanel.InitializeChooseTacticPanelController(false);

		GameManager.Game.GalaxyView.CombatResolution.CombatStarted += CombatResolution_CombatStarted_QueueAction;
	}

	/// <summary>
	/// OK is disabled first so a repeated click cannot advance twice. The method returns true only
	/// in the Finished state, after ending the combat, re-enabling the toolbar windows that
	/// CombatResolution_CombatStarted disabled and notifying the tutorial; every other state
	/// returns false.
	/// </summary>
	protected override bool OnOKButtonClicked()
	{
		DisableOKButton();
		if(State == CombatState.Finished)
		{
			IsInCombat = false;
			CurrentCombat.FinishCombat();
			CurrentCombat = null;
			GameManager.ActionManager.BottomRightToolbarController.EnableWindows();
			GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.PlayerCombatConcluded);
			return true;
		}
		if(State == CombatState.StartingRound)
		{
			CurrentCombat.StartNextRound();
		}
		// Finishing the round clears CurrentRound, and the window then waits for the combat's next
		// event.
		if (State == CombatState.FinishingRound)
		{
			CurrentRound.FinishRound();
			CurrentRound = null;
		}
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.PlayerCombatInteraction);
		return false;
	}

	/// <summary>
	/// Makes the window invisible and ignores clicks; each queued event handler sets alpha back to
	/// 1 and re-enables raycasts.
	/// </summary>
	public void HideForUpdates()
	{
		CanvasGroup.blocksRaycasts = false;
		CanvasGroup.alpha = 0;
	}

	/// <summary>
	/// Captures the combat and defers the actual UI work onto the main action queue instead of
	/// running it inside the engine's event.
	/// </summary>
	private void CombatResolution_CombatStarted_QueueAction(CombatResolution.Combat combat)
	{
		MainManager.ActionQueue.Add(() => CombatResolution_CombatStarted(combat));
	}

	/// <summary>
	/// The round and finish subscriptions are added before StartCombat, so events raised during
	/// StartCombat are not missed. The previous log is disposed so each combat starts with an empty
	/// log.
	/// </summary>
	private void CombatResolution_CombatStarted(CombatResolution.Combat combat)
	{
		CurrentCombat = combat;
		IsInCombat = true;

		GameManager.TopLevelWindowsManager.Show(this);
		GameManager.ActionManager.BottomRightToolbarController.DisableWindows();
		SetTitle("Battle at " + combat.LocationView.GetName());

		LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
		RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);
		// The tactic panels stay empty until the first round supplies tactic lists.
		LeftTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);
		RightTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);

		if(Text != null)
		{
			Text.Dispose();
		}
		Text = LazyText.Get(null);

		CurrentCombat.RoundStarting += Combat_RoundStarting_QueueAction;
		CurrentCombat.CombatFinished += Combat_CombatFinished_QueueAction;

		DisableOKButton();
		CurrentCombat.StartCombat();
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.PlayerInCombat);
	}

	private void Combat_RoundStarting_QueueAction(CombatRound round)
	{
		MainManager.ActionQueue.Add(() => Combat_RoundStarting(round));
	}

	/// <summary>
	/// Shows the window again, records the round and subscribes to its events before
	/// StartNextRound, so a tactic request or completion raised by that call is caught.
	/// </summary>
	private void Combat_RoundStarting(CombatRound round)
	{
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.alpha = 1f;
		this.GameManager.PleaseWait.gameObject.SetActive(false);

		CurrentRound = round;
		LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
		RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);
		// The left panel always belongs to the attacker and the right to the defender. Only the
		// attacker's side can have retreat disabled, which happens when IsDisablingRetreat is
		// true.
		LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, IsDisablingRetreat());
		RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);

		Text.Append(Environment.NewLine + Environment.NewLine + "Round ", round.RoundNumber, " starting.");
		TextBox.SetText(Text);
		LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
		ScrollTextView.SetPositionBottomLeft();

		CurrentRound.PlayerSelectTacticRequested += Round_PlayerSelectTacticRequested_QueueAction;
		CurrentRound.RoundCompleted += Round_RoundCompleted_QueueAction;
		MainManager.AudioManager.PlayEffect("progressbeep");

		State = CombatState.StartingRound;
		CurrentCombat.StartNextRound();
	}

	private void Round_PlayerSelectTacticRequested_QueueAction(IList<Tactic> tacticList, IList<Tactic> enemyTacticList)
	{
		MainManager.ActionQueue.Add(() => Round_PlayerSelectTacticRequested(tacticList, enemyTacticList));
	}

	/// <summary>
	/// This action is called when the player and AI have both shown intent for a tactic.
	/// When this action is called, it means the AIs' tactic is known to the player.
	/// </summary>
	private void Round_PlayerSelectTacticRequested(IList<Tactic> tacticList, IList<Tactic> enemyTacticList)
	{
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.alpha = 1f;
		this.GameManager.PleaseWait.gameObject.SetActive(false);

		LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
		RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);
		// Only the panel on the player's side is made selectable; the opponent's panel is
		// refreshed for display only.
		LeftTacticPanel.Set(CurrentRound.GetTacticList(true), CurrentCombat.IsPlayerAttacker, IsDisablingRetreat());
		RightTacticPanel.Set(CurrentRound.GetTacticList(false), !CurrentCombat.IsPlayerAttacker, false);

		if (CurrentCombat.IsPlayerAttacker)
		{
			Text.Append(" Pick tactic as Attacker.");
		}
		else
		{
			Text.Append(" Pick tactic as Defender.");
		}

		TextBox.SetText(Text);
		LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
		ScrollTextView.SetPositionBottomLeft();
	}

	/// <summary>
	/// Both tactic panels share this handler. Both are locked before the choice is passed on, so a
	/// second click cannot submit another tactic for the same request.
	/// </summary>
	private void ChooseTacticPanel_TacticSelected(Tactic tactic)
	{
		LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, false);
		RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);
		CurrentRound.SelectPlayerTactic(tactic);
	}

	private void Round_RoundCompleted_QueueAction()
	{
		MainManager.ActionQueue.Add(() => Round_RoundCompleted());
	}

	private void Round_RoundCompleted()
	{
		// Restores visibility and then hands off to a coroutine, because revealing the round's
		// results is paced with delays.
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.alpha = 1f;
		this.GameManager.PleaseWait.gameObject.SetActive(false);

		StartCoroutine(Round_RoundCompleted_Animated());
	}

	/// <summary>
	/// Sub-coroutines are driven inline with MoveNext loops rather than StartCoroutine, so the
	/// tactic, counter, damage and post-damage steps play strictly one after another inside this
	/// single coroutine.
	/// </summary>
	private IEnumerator Round_RoundCompleted_Animated()
	{
		LeftTacticPanel.Set(CurrentRound.GetTacticList(true), false, IsDisablingRetreat());
		RightTacticPanel.Set(CurrentRound.GetTacticList(false), false, false);

		Text.Append(Environment.NewLine);
		Text.Append(Environment.NewLine + "Attacker is using: ", CurrentRound.AttackerTactic);
		UpdateTextBox();
		yield return AnimatedTextDelay;

		var subTor = LeftSidePanel.AddTacticEffects(CurrentRound.AttackerTactic);
		while (subTor.MoveNext())
		{
			yield return subTor.Current;
		}

		Text.Append(Environment.NewLine + "Defender is using: ", CurrentRound.DefenderTactic);
		UpdateTextBox();
		yield return AnimatedTextDelay;

		subTor = RightSidePanel.AddTacticEffects(CurrentRound.DefenderTactic);
		while (subTor.MoveNext())
		{
			yield return subTor.Current;
		}

		//Counter Step
		subTor = CounterStep();
		while (subTor.MoveNext())
		{
			yield return subTor.Current;
		}

		LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, false);
		RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, false);

		//Damage Step
		subTor = DamageStep();
		while (subTor.MoveNext())
		{
			yield return subTor.Current;
		}

		//Post Damage Step
		subTor = PostDamageStep();
		while (subTor.MoveNext())
		{
			yield return subTor.Current;
		}

		// When either house is the player's, the window waits for OK in the FinishingRound state;
		// otherwise the round is finished immediately without input.
		if (CurrentCombat.AttackingHouseView.IsPlayerHouse || CurrentCombat.DefendingHouseView.IsPlayerHouse)
		{
			EnableOKButton();
			State = CombatState.FinishingRound;
		}
		else
		{
			DisableOKButton();
			CurrentRound.FinishRound();
			CurrentRound = null;
		}
	}

	/// <summary>
	/// The immediate layout rebuild updates the content height for the new text before scrolling,
	/// so SetPositionBottomLeft scrolls to the true bottom instead of the stale one.
	/// </summary>
	private void UpdateTextBox()
	{
		TextBox.SetText(Text);
		LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
		ScrollTextView.SetPositionBottomLeft();
	}

	private IEnumerator PlayBattleSounds()
	{
		BattleSoundsAudioSource.clip = MainManager.ResourceManager.GetSoundEffect("spacebattle");
		// Starts at a random offset between 0 and the clip length minus 2 s, so the 2 second slice
		// stays inside the clip.
		BattleSoundsAudioSource.time = (float)Random.NextDouble() * (BattleSoundsAudioSource.clip.length - BattleSoundsDuration);
		BattleSoundsAudioSource.Play();
		var startTime = Time.time;
		// Runs once per frame; for example, at 0.1 s the volume is 0.1 / 0.25 = 0.4 of the effects
		// volume, and at 1.9 s it is 1 - (1.9 - 1.75) / 0.25 = 0.4.
		while(Time.time < startTime + BattleSoundsDuration)
        {
			if(Time.time < startTime + BattleSoundsFadeDuration)
            {
				BattleSoundsAudioSource.volume = (Time.time - startTime) / BattleSoundsFadeDuration * Settings.Audio_EffectsVolume;
            }
			else if (Time.time > startTime + (BattleSoundsDuration - BattleSoundsFadeDuration))
            {
				BattleSoundsAudioSource.volume = (1f - (Time.time - startTime - (BattleSoundsDuration - BattleSoundsFadeDuration)) / BattleSoundsFadeDuration) * Settings.Audio_EffectsVolume;
			}
			else
            {
				BattleSoundsAudioSource.volume = Settings.Audio_EffectsVolume;
			}
			yield return null;
        }
		BattleSoundsAudioSource.Stop();
	}

	/// <summary>
	/// DefenderRemovedEffectList holds defender effects that the attacker countered, so they are
	/// removed from the right (defender) panel, and AttackerRemovedEffectList likewise from the
	/// left. A side with nothing removed is skipped entirely.
	/// </summary>
	private IEnumerator CounterStep()
	{
		var counter = CurrentRound.CounterStep;
		if (counter.DefenderRemovedEffectList.Count > 0)
		{
			Text.Append(Environment.NewLine);
			Text.Append(Environment.NewLine + "Attacker countered the following:");
			UpdateTextBox();
			yield return AnimatedTextDelay;

			// Each countered effect joins the exclusion list cumulatively and the panel is redrawn
			// without all excluded effects, so the effects vanish one per delay. The pooled list
			// is released when the using block ends.
			using (var excludeList = PooledList<ITacticEffect>.Get(4))
			{
				for (var i = 0; i < counter.DefenderRemovedEffectList.Count; i++)
				{
					MainManager.AudioManager.PlayEffect("errorbeep");
					Text.Append(Environment.NewLine + "  ", counter.DefenderRemovedEffectList[i]);
					UpdateTextBox();

					excludeList.Add(counter.DefenderRemovedEffectList[i]);
					RightSidePanel.ShowAddedTacticEffects(CurrentCombat, CurrentRound.DefenderTactic, excludeList);
					yield return AnimatedTextDelay;
				}
			}
		}

		if (counter.AttackerRemovedEffectList.Count > 0)
		{
			Text.Append(Environment.NewLine);
			Text.Append(Environment.NewLine + "Defender countered the following:");
			UpdateTextBox();
			yield return AnimatedTextDelay;

			using (var excludeList = PooledList<ITacticEffect>.Get(4))
			{
				for (var i = 0; i < counter.AttackerRemovedEffectList.Count; i++)
				{
					MainManager.AudioManager.PlayEffect("errorbeep");
					Text.Append(Environment.NewLine + "  ", counter.AttackerRemovedEffectList[i]);
					UpdateTextBox();

					excludeList.Add(counter.AttackerRemovedEffectList[i]);
					LeftSidePanel.ShowAddedTacticEffects(CurrentCombat, CurrentRound.AttackerTactic, excludeList);
					yield return AnimatedTextDelay;
				}
			}
		}
	}

	/// <summary>
	/// Reveals each side's roll after a suspense delay. Each value is a text element whose tooltip
	/// shows the roll and, only when modifiers exist, the base roll and each modifier line.
	/// </summary>
	private IEnumerator DamageStep()
	{
		var dmgStep = CurrentRound.DamageStep;
		//Attacker
		Text.Append(Environment.NewLine);
		Text.Append(Environment.NewLine + "Attacker's Effectiveness roll (0-50): ");
		MainManager.AudioManager.PlayEffect("suspense");
		UpdateTextBox();
		yield return RollDelay;

		var tooltip = LazyText.Get(null);
		tooltip.Append("Roll: ").AppendColorCoded(dmgStep.AttackerDamageRoll * ModifierTextHeight);
		if(dmgStep.AttackerDamageRollEffectList.Count > 0)
        {
			tooltip.Append(Environment.NewLine + "  <indent=2em>(Base: ").AppendColorCoded(dmgStep.BaseAttackerDamageRoll * ModifierTextHeight).Append(")</indent>");
			for (var i = 0; i < dmgStep.AttackerDamageRollEffectList.Count; i++)
            {
				tooltip.Append(Environment.NewLine + "  <indent=2em>");
				dmgStep.AttackerDamageRollEffectList[i].AppendOutOfContextTo(tooltip, TextContext.Default);
				tooltip.Append("</indent>");
			}
        }
		Text.Append(new SimpleTextElement((dmgStep.AttackerDamageRoll * ModifierTextHeight).ToString("n0"), tooltip));
		UpdateTextBox();
		yield return AnimatedTextDelay;

		//Defender
		Text.Append(Environment.NewLine + "Defender's Effectiveness roll (0-50): ");
		UpdateTextBox();
		MainManager.AudioManager.PlayEffect("suspense");
		yield return RollDelay;


		tooltip = LazyText.Get(null);
		tooltip.Append("Roll: ").AppendColorCoded(dmgStep.DefenderDamageRoll * ModifierTextHeight);
		if (dmgStep.DefenderDamageRollEffectList.Count > 0)
		{
			tooltip.Append(Environment.NewLine + "  <indent=2em>(Base: ").AppendColorCoded(dmgStep.BaseDefenderDamageRoll * ModifierTextHeight).Append(")</indent>");
			for (var i = 0; i < dmgStep.DefenderDamageRollEffectList.Count; i++)
			{
				tooltip.Append(Environment.NewLine + "  <indent=2em>");
				dmgStep.DefenderDamageRollEffectList[i].AppendOutOfContextTo(tooltip, TextContext.Default);
				tooltip.Append("</indent>");
			}
		}
		Text.Append(new SimpleTextElement((dmgStep.DefenderDamageRoll * ModifierTextHeight).ToString("n0"), tooltip));
		UpdateTextBox();
		yield return AnimatedTextDelay;

		// Started as a separate coroutine, so the sound plays over the damage display instead of
		// delaying it.
		StartCoroutine(PlayBattleSounds());

		Text.Append(Environment.NewLine);
		ShowDamage(true);
		UpdateTextBox();
		// The attacker's damage is shown on the right, defender panel, and the defender's damage
		// on the left; each strength animation runs on its own coroutine while this step waits
		// DamageDelay.
		StartCoroutine(RightSidePanel.ShowStrengthDamage(CurrentRound));
		yield return DamageDelay;


		ShowDamage(false);
		UpdateTextBox();
		StartCoroutine(LeftSidePanel.ShowStrengthDamage(CurrentRound));
		yield return DamageDelay;
	}

	/// <summary>
	/// Chooses the attacker's or defender's damage fields by isAttacker, then writes a log line
	/// whose tooltip breaks the total down by vessel type.
	/// </summary>
	private void ShowDamage(bool isAttacker)
	{
		var dmgStep = CurrentRound.DamageStep;
		var startFleetStrength = isAttacker ? dmgStep.AttackerStartFleetStrength : dmgStep.DefenderStartFleetStrength;
		var damageDeatl = isAttacker ? dmgStep.AttackerDamageDealt : dmgStep.DefenderDamageDealt;
		var damageDealtEffect = isAttacker ? dmgStep.AttackerDamageDealtEffectList : dmgStep.DefenderDamageDealtEffectList;
		var directDamageDealt = isAttacker ? dmgStep.AttackerDirectDamageDealt : dmgStep.DefenderDirectDamageDealt;
		var directDamageDealtEffect = isAttacker ? dmgStep.AttackerDirectDamageDealtEffectList : dmgStep.DefenderDirectDamageDealtEffectList;
		var baseDamageDealtByType = isAttacker ? dmgStep.BaseAttackerDamageDealtByType : dmgStep.BaseDefenderDamageDealtByType;
		var damageDealtByType = isAttacker ? dmgStep.AttackerDamageDealtByType : dmgStep.DefenderDamageDealtByType;

		var tooltip = LazyText.Get(null);
		tooltip.Append("Damage Dealt: <v>", damageDeatl, "</v>");
		for (var i = 0; i < NumVesselType; i++)
		{
			tooltip.Append(Environment.NewLine);
			// Starting strength is indexed by Vessel, while the per-type damage arrays are indexed
			// by the same position i.
			tooltip.Append(Environment.NewLine + "Damage Dealt By <v>", startFleetStrength[(Vessel)i].ToString("n1"), "</v>", FleetStrength.VesselElement[i], ": <v>", damageDealtByType[i].AsNonDefaultText(false, 1), "</v>");
			// Base damage and modifier lines are listed for a vessel type only when it has
			// modifiers.
			if (damageDealtEffect[i].Count > 0)
			{
				tooltip.Append(Environment.NewLine + "  <indent=2em>Base: <v>", baseDamageDealtByType[i].AsNonDefaultText(false, 1), "</v></indent>");
				for (var j = 0; j < damageDealtEffect[i].Count; j++)
				{
					tooltip.Append(Environment.NewLine + "  <indent=2em>");
					damageDealtEffect[i][j].AppendOutOfContextTo(tooltip, TextContext.Default);
					tooltip.Append("</indent>");
				}
			}
		}
		// The Additional section appears only when direct damage effects exist, even when
		// directDamageDealt is nonzero.
		if (directDamageDealtEffect.Count > 0)
		{
			tooltip.Append(Environment.NewLine);
			tooltip.Append(Environment.NewLine + "Additional: <v>", directDamageDealt, "</v>");
			for (var i = 0; i < directDamageDealtEffect.Count; i++)
			{
				tooltip.Append(Environment.NewLine + "  <indent=2em>");
				directDamageDealtEffect[i].AppendOutOfContextTo(tooltip, TextContext.Default);
				tooltip.Append("</indent>");
			}
		}

		if (isAttacker)
		{
			Text.Append(Environment.NewLine, new SimpleTextElement("Attacker Damage Dealt:", tooltip), " <v>", damageDeatl, "</v>");
		}
		else
		{
			Text.Append(Environment.NewLine, new SimpleTextElement("Defender Damage Dealt:", tooltip), " <v>", damageDeatl, "</v>");
		}
	}

	/// <summary>
	/// For each side with post-damage effects, shows a header naming that side's commander, then
	/// reveals one effect per delay; a side with an empty list adds no text.
	/// </summary>
	private IEnumerator PostDamageStep()
	{
		var postDmgStep = CurrentRound.PostDamageStep;
		if (postDmgStep.AttackerEffectList.Count > 0)
		{
			Text.Append(Environment.NewLine);
			Text.Append(Environment.NewLine, CurrentCombat.AttackingCommanderView, "'s additional effects:");
			UpdateTextBox();
			yield return AnimatedTextDelay;

			for (var i = 0; i < postDmgStep.AttackerEffectList.Count; i++)
			{
				Text.Append(Environment.NewLine + "  <indent=2em>");
				postDmgStep.AttackerEffectList[i].AppendOutOfContextTo(Text, TextContext.Default);
				Text.Append("</indent>");
				UpdateTextBox();
				yield return AnimatedTextDelay;
			}
		}
		if (postDmgStep.DefenderEffectList.Count > 0)
		{
			Text.Append(Environment.NewLine);
			Text.Append(Environment.NewLine, CurrentCombat.DefendingCommanderView, "'s additional effects:");
			UpdateTextBox();
			yield return AnimatedTextDelay;

			for (var i = 0; i < postDmgStep.DefenderEffectList.Count; i++)
			{
				Text.Append(Environment.NewLine + "  <indent=2em>");
				postDmgStep.DefenderEffectList[i].AppendOutOfContextTo(Text, TextContext.Default);
				Text.Append("</indent>");
				UpdateTextBox();
				yield return AnimatedTextDelay;
			}
		}
	}

	private void Combat_CombatFinished_QueueAction(bool result)
	{
		MainManager.ActionQueue.Add(() => Combat_CombatFinished(result));
	}

	/// <summary>
	/// A true result means the attacker won. The tactic panels are emptied, and OK is enabled in
	/// the Finished state, so the next click ends the combat through OnOKButtonClicked.
	/// </summary>
	private void Combat_CombatFinished(bool result)
	{
		CanvasGroup.blocksRaycasts = true;
		CanvasGroup.alpha = 1f;
		this.GameManager.PleaseWait.gameObject.SetActive(false);

		LeftSidePanel.Set(CurrentCombat.AttackerFleet, CurrentCombat, true);
		RightSidePanel.Set(CurrentCombat.DefenderFleet, CurrentCombat, true);
		LeftTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);
		RightTacticPanel.Set(MemoryHelper.EmptyList<Tactic>(), false, false);

		Text.Append(Environment.NewLine);

		Text.Append(Environment.NewLine + "Combat Finished. ");
		if (result)
		{
			Text.Append("Attacker (", CurrentCombat.AttackingHouseView, ")");
		}
		else
		{
			Text.Append("Defender (", CurrentCombat.DefendingHouseView, ")");
		}
		Text.Append(" Wins");
		TextBox.SetText(Text);
		LayoutRebuilder.ForceRebuildLayoutImmediate(ScrollTextView.gameObject.GetComponent<RectTransform>());
		ScrollTextView.SetPositionBottomLeft();
		EnableOKButton();
		State = CombatState.Finished;
	}

	/// <summary>
	/// True only when the tutorial tactics lock is still locked and the player is the attacker;
	/// callers apply it to the left (attacker) tactic panel only.
	/// </summary>
	private bool IsDisablingRetreat()
    {
		return !GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.TutorialTactics) && CurrentCombat.IsPlayerAttacker;
    }
}
