/*
 * Routes game updates and decisions to the player's screen. Player update and decision events set
 * the Pending properties at once and queue the display on MainManager.ActionQueue, where the
 * Current properties are set and Show opens the fragmented update panel. Show also decides whether
 * the update appears in bubble tier. Closing with OK or a choice acknowledges it through
 * CurrentUpdateOrDecisionSeen and clears the state. Updates skipped in fast mode are acknowledged
 * on the next UpdateContents. Graph IDs in UnbubbleChainSet make later updates of the same graph
 * show in full, and ShowContext opens the tree panel for an update's graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;

internal class UpdatePanelsManager : GalaxyUpdateLinkedBehaviour
{
	/// <summary>
	/// Number of map cards; the creation loop in InitializeUpdatePanelsManager repeats it as a
	/// literal 4.
	/// </summary>
	public const int MaxCards = 4;

	/// <summary>
	/// Holds the panel most recently created by ShowContext; that panel destroys its own GameObject
	/// when the pointer leaves it, so this reference can outlive it.
	/// </summary>
	public UpdateContextPanelController UpdateContextPanel;

	private UpdateBubbleController CurrentBubble;

	private RevisedUpdatePanelController UpdatePanelController;

	private FragmentedUpdatePanelController FragmentedUpdatePanelController;

	private GameObject UpdatePanelsParent;

	/// <summary>
	/// Set when fast mode skips an update; UpdateContents clears it and queues the acknowledgement.
	/// </summary>
	private bool SkipCurrentUpdate;

	private HashSet<int> UnbubbleChainSet = new HashSet<int>();

	private List<CardOnMapController> CardOnMapList = new List<CardOnMapController>();

	/// <summary>
	/// Keyed by TimeOccurred, so two updates with the same time count as one.
	/// </summary>
	private HashSet<WorldTime> UpdatesSeenInRealTime = new HashSet<WorldTime>();

	public RevisedUpdatePanelController CurrentUpdatePanel { get; private set; }

	public bool IsShowingUpdates { get; set; }

	/// <summary>
	/// Set synchronously in the event handlers, while CurrentUpdate and CurrentDecision are set
	/// later inside the queued action.
	/// </summary>
	public VisibleUpdate PendingUpdate { get; private set; }

	public DecisionView PendingDecision { get; private set; }

	public VisibleUpdate CurrentUpdate { get; private set; }

	public DecisionView CurrentDecision { get; private set; }

	public bool IsShowingDecision => CurrentDecision != null;

	/// <summary>
	/// The update most recently passed to Show, which can differ from CurrentUpdate when an older
	/// update is opened from a UI request.
	/// </summary>
	public VisibleUpdate CurrentlyShownUpdate { get; private set; }

	public event Action ShowedUpdate;

	public event Action ClosedUpdate;

	/// <summary>
	/// Creates the fragmented panel (hidden), the update panel (hidden), four hidden map cards and
	/// the bubble, then subscribes to game, scale and UI events.
	/// </summary>
	public void InitializeUpdatePanelsManager(GameManager gameManager, GameObject updatePanelsParent)
	{
		InitializeGalaxyUpdateLinkedBehaviour(gameManager);
		UpdatePanelsParent = updatePanelsParent;
		FragmentedUpdatePanelController = UIFactory.CreateWithComponent<FragmentedUpdatePanelController>(UpdatePanelsParent);
		FragmentedUpdatePanelController.InitializeFragmentedUpdatePanelController(GameManager);
		FragmentedUpdatePanelController.OKButtonClicked += CurrentUpdate_OKButtonClicked;
		FragmentedUpdatePanelController.ChoiceSelected += CurrentUpdate_ChoiceSelected;
		FragmentedUpdatePanelController.UpdateUnbubbled += FragmentedUpdatePanelController_UpdateUnbubbled;
		FragmentedUpdatePanelController.gameObject.SetActive(value: false);
		UpdatePanelController = UIFactory.CreateWithComponent<RevisedUpdatePanelController>("Update Panel", UpdatePanelsParent);
		UpdatePanelController.gameObject.SetActive(value: false);
		for (int i = 0; i < 4; i++)
		{
			CardOnMapController cardOnMapController = UIFactory.CreateWithComponent<CardOnMapController>(GameManager.MapManager.UpdateBubbleCanvas.gameObject);
			cardOnMapController.gameObject.SetActive(value: false);
			CardOnMapList.Add(cardOnMapController);
		}
		GameManager.PlayerUpdateSet += Game_PlayerUpdateSet;
		GameManager.PlayerDecisionSet += Game_PlayerDecisionSet;
		MainManager.UIScaleManager.ScaleChanged += UIScaleManager_ScaleChanged;
		GameManager.Game.UIManager.ShowUpdateRequested += UIManager_ShowUpdateRequested;
		GameManager.Game.UIManager.ShowUpdateContextRequested += UIManager_ShowUpdateContextRequested;
		// The bubble is created without a parent, then moved under the map bubble canvas with its
		// scale reset to 1.
		CurrentBubble = UIFactory.CreateWithComponent<UpdateBubbleController>("Update Bubble", (GameObject)null);
		CurrentBubble.gameObject.SetActive(value: false);
		CurrentBubble.gameObject.transform.SetParent(GameManager.MapManager.UpdateBubbleCanvas.gameObject.transform);
		CurrentBubble.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	/// <summary>
	/// Removing a handler that was never added does nothing, so ScaleChanged needs no guard; the
	/// GameManager check covers a manager destroyed before initialization.
	/// </summary>
	protected override void OnDestroy()
	{
		MainManager.UIScaleManager.ScaleChanged -= UIScaleManager_ScaleChanged;
		if (GameManager != null)
		{
			GameManager.PlayerUpdateSet -= Game_PlayerUpdateSet;
			GameManager.PlayerDecisionSet -= Game_PlayerDecisionSet;
			GameManager.Game.UIManager.ShowUpdateRequested -= UIManager_ShowUpdateRequested;
			GameManager.Game.UIManager.ShowUpdateContextRequested -= UIManager_ShowUpdateContextRequested;
		}
		HideCurrentBubble();
		base.OnDestroy();
	}

	public override void UpdateContents()
	{
		// The skipped update is reported as seen through the action queue rather than directly.
		if (SkipCurrentUpdate)
		{
			SkipCurrentUpdate = false;
			MainManager.ActionQueue.Add(delegate
			{
				GameManager.Game.CurrentUpdateOrDecisionSeen();
			});
		}
	}

	public bool WasSeenByPlayerInRealTime(VisibleUpdate update)
	{
		return UpdatesSeenInRealTime.Contains(update.TimeOccurred);
	}

	/// <summary>
	/// Decisions skip the combat and fast-mode checks that plain updates go through.
	/// </summary>
	private void Game_PlayerDecisionSet(PlayerDecisionSetEventArgs e)
	{
		PendingUpdate = e.DecisionUpdate;
		PendingDecision = e.Decision;
		MainManager.ActionQueue.Add(delegate
		{
			UpdatesSeenInRealTime.Add(e.DecisionUpdate.TimeOccurred);
			CurrentUpdate = e.DecisionUpdate;
			CurrentDecision = e.Decision;
			Show(CurrentUpdate, CurrentDecision);
		});
	}

	private void Game_PlayerUpdateSet(PlayerUpdateSetEventArgs e)
	{
		PendingUpdate = e.PlayerUpdate;
		PendingDecision = null;
		MainManager.ActionQueue.Add(delegate
		{
			HandlePlayerUpdateSet(e);
		});
	}

	private void HandlePlayerUpdateSet(PlayerUpdateSetEventArgs e)
	{
		Debug.Log("Handling Player Update");
		// Updates marked IgnoreInPlayerCombat are acknowledged at once during combat buildup,
		// without being shown or changing the current state.
		if (GameManager.CombatBuildupController.IsInBuildup && e.PlayerUpdate.HasParameter("IgnoreInPlayerCombat"))
		{
			GameManager.Game.CurrentUpdateOrDecisionSeen();
			return;
		}
		if (GameManager.CombatWindow.IsInCombat)
		{
			GameManager.CombatWindow.HideForUpdates();
		}
		bool skipUpdate = false;
		// In fast mode an update is skipped unless at least one related character is the player
		// character.
		if (GameManager.DevelopmentHelper.IsFastMode)
		{
			skipUpdate = true;
			for (int i = 0; i < e.PlayerUpdate.RelatedCharacterViewList.Count; i++)
			{
				if (e.PlayerUpdate.RelatedCharacterViewList[i].IsPlayerCharacter)
				{
					skipUpdate = false;
				}
			}
		}
		// A skipped update clears the current state; its acknowledgement waits for UpdateContents.
		if (skipUpdate)
		{
			CurrentUpdate = null;
			CurrentDecision = null;
			SkipCurrentUpdate = true;
			return;
		}
		UpdatesSeenInRealTime.Add(e.PlayerUpdate.TimeOccurred);
		CurrentUpdate = e.PlayerUpdate;
		CurrentDecision = null;
		Show(CurrentUpdate);
	}

	/// <summary>
	/// Does nothing while IsShowingUpdates is false, but any Current properties set by the caller
	/// stay set.
	/// </summary>
	public void Show(VisibleUpdate update, DecisionView decision = null)
	{
		if (!IsShowingUpdates)
		{
			return;
		}
		// The first call hides an active fragmented panel and returns, so the second check still
		// cleans up a leftover update panel.
		if (FragmentedUpdatePanelController.isActiveAndEnabled)
		{
			DestroyCurrentUpdate();
		}
		if (CurrentUpdatePanel != null)
		{
			DestroyCurrentUpdate();
		}
		HideCurrentBubble();
		MainManager.AudioManager.PlayEffectSeperately("Notification");
		CurrentlyShownUpdate = update;
		// If an update is not bubble tier, its graph is recorded. Later updates in that graph then
		// also show in full; for example, one update involving the player character unbubbles its
		// whole chain. Bubble mode is passed only when the update is not diff-local.
		bool isBubbleTier = IsBubbleTier(update, decision);
		FragmentedUpdatePanelController.gameObject.SetActive(value: true);
		FragmentedUpdatePanelController.SetUpdate(update, decision, isBubbleTier && !IsDiffLocal(update), false);
		if (!isBubbleTier)
		{
			UnbubbleChainSet.Add(update.Graph.ID);
		}
		if (this.ShowedUpdate != null)
		{
			this.ShowedUpdate();
		}
	}

	/// <summary>
	/// Does nothing for updates without context. With no element or RectTransform, the offset is
	/// used directly as the panel position.
	/// </summary>
	public void ShowContext(VisibleUpdate update, Vector2 offsetFromElement, ExtendedBehaviour uiElement = null)
	{
		if (!update.HasContext)
		{
			return;
		}
		UpdateContextPanel = UIFactory.CreateWithComponent<UpdateContextPanelController>(GameManager.MainUICanvas);
		UpdateContextPanel.InitializeUpdateContextPanelController(GameManager, update.Graph, update);
		Vector2 actualSize = UpdateContextPanel.ActualSize;
		Vector2 vector = offsetFromElement;
		if (uiElement != null)
		{
			RectTransform component = uiElement.GetComponent<RectTransform>();
			if (component != null)
			{
				Vector3[] corners = new Vector3[4];
				component.GetWorldCorners(corners);
				RectTransform rect = (RectTransform)GameManager.MainUICanvas.transform;
				// corners[1] is the element's top-left world corner. Dividing by the scale
				// multiplier and subtracting the canvas height gives a y measured down from the
				// top. That y is clamped to between minus (scaled screen height minus panel
				// height) and 0; with a height of 1080 and a panel of 477, the range is -603 to 0.
				vector = new Vector2(corners[1].x / MainManager.UIScaleManager.ScaleMultiplier + offsetFromElement.x, Math.Min(0f, Math.Max(MainManager.UIScaleManager.ScaledScreenHeight * -1f + actualSize.y, -1f * rect.rect.height + corners[1].y / MainManager.UIScaleManager.ScaleMultiplier + offsetFromElement.y)));
			}
		}
		UpdateContextPanel.GetComponent<RectTransform>().anchoredPosition = vector;
	}

	/// <summary>
	/// Groups related characters by their location at the update's time and skips invisible
	/// locations. A character joins a card already at that location, otherwise it takes the first
	/// inactive card; once all four cards are in use, characters at further locations get no card.
	/// </summary>
	private void ShowCardsOnMap(VisibleUpdate update)
	{
		IList<CharacterView> relatedCharacterViewList = update.RelatedCharacterViewList;
		for (int i = 0; i < relatedCharacterViewList.Count; i++)
		{
			StarSystemView locationAtTime = relatedCharacterViewList[i].GetLocationAtTime(update.TimeOccurred);
			if (!locationAtTime.IsVisible)
			{
				continue;
			}
			bool addedToCard = false;
			for (int j = 0; j < CardOnMapList.Count; j++)
			{
				if (CardOnMapList[j].Location == locationAtTime)
				{
					CardOnMapList[j].AddCharacter(relatedCharacterViewList[i]);
					addedToCard = true;
					break;
				}
			}
			if (addedToCard)
			{
				continue;
			}
			for (int k = 0; k < CardOnMapList.Count; k++)
			{
				if (!CardOnMapList[k].gameObject.activeSelf)
				{
					CardOnMapController cardOnMapController = CardOnMapList[k];
					cardOnMapController.gameObject.SetActive(value: true);
					cardOnMapController.InitializeCardOnMapController(GameManager, locationAtTime, update.TimeOccurred);
					cardOnMapController.AddCharacter(relatedCharacterViewList[i]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Clears and hides each active card so ShowCardsOnMap can reuse it.
	/// </summary>
	private void DestroyCardsOnMap()
	{
		for (int i = 0; i < CardOnMapList.Count; i++)
		{
			if (CardOnMapList[i].gameObject.activeSelf)
			{
				CardOnMapList[i].HideAll();
				CardOnMapList[i].gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Acknowledges and clears all pending and current state like the OK path, but leaves
	/// CurrentlyShownUpdate set.
	/// </summary>
	private void CurrentUpdate_ChoiceSelected()
	{
		MainManager.AudioManager.FadeoutEffect();
		DestroyCurrentUpdate();
		GameManager.PleaseWait.gameObject.SetActive(value: true);
		GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.UpdateOrDeciscionOkToFirst);
		GameManager.Game.CurrentUpdateOrDecisionSeen();
		PendingUpdate = null;
		PendingDecision = null;
		CurrentUpdate = null;
		CurrentDecision = null;
		if (this.ClosedUpdate != null)
		{
			this.ClosedUpdate();
		}
	}

	/// <summary>
	/// Ignored entirely until the CanCloseSandboxOption tutorial lock is unlocked.
	/// </summary>
	private void CurrentUpdate_OKButtonClicked()
	{
		if (GameManager.Game.TutorialStateManager.IsUnlocked(TutorialLock.CanCloseSandboxOption))
		{
			MainManager.AudioManager.FadeoutEffect();
			bool isCurrentUpdateShown;
			// If the panel shows an older update rather than CurrentUpdate, closing it re-shows
			// CurrentUpdate instead of acknowledging anything. For example, a player who opens an
			// old update while a decision is pending returns to the decision.
			if (FragmentedUpdatePanelController.isActiveAndEnabled)
			{
				isCurrentUpdateShown = FragmentedUpdatePanelController.VisibleUpdate == CurrentUpdate;
			}
			else
			{
				// When the fragmented panel is inactive, CurrentUpdatePanel must be non-null here.
				isCurrentUpdateShown = CurrentUpdatePanel.VisibleUpdate == CurrentUpdate;
			}
			if (isCurrentUpdateShown)
			{
				DestroyCurrentUpdate();
				GameManager.PleaseWait.gameObject.SetActive(value: true);
				GameManager.Game.TutorialStateManager.Trigger(TutorialEvent.UpdateOrDeciscionOkToFirst);
				GameManager.Game.CurrentUpdateOrDecisionSeen();
				PendingUpdate = null;
				PendingDecision = null;
				CurrentUpdate = null;
				CurrentlyShownUpdate = null;
				CurrentDecision = null;
			}
			else
			{
				DestroyCurrentUpdate();
				if (CurrentUpdate != null)
				{
					Show(CurrentUpdate, CurrentDecision);
				}
			}
			if (this.ClosedUpdate != null)
			{
				this.ClosedUpdate();
			}
		}
	}

	/// <summary>
	/// The player expanded the shown update, so later updates of its graph stop using bubble tier.
	/// </summary>
	private void FragmentedUpdatePanelController_UpdateUnbubbled()
	{
		if (CurrentUpdate != null)
		{
			UnbubbleChainSet.Add(CurrentUpdate.Graph.ID);
		}
	}

	/// <summary>
	/// Acknowledges the current update without the tutorial event or ClosedUpdate, and leaves the
	/// Pending properties unchanged.
	/// </summary>
	public void CurrentBubble_OKButtonClicked()
	{
		HideCurrentBubble();
		CurrentBubble.gameObject.SetActive(value: false);
		GameManager.PleaseWait.gameObject.SetActive(value: true);
		GameManager.Game.CurrentUpdateOrDecisionSeen();
		CurrentUpdate = null;
		CurrentDecision = null;
	}

	/// <summary>
	/// Expands the bubble into the full panel; no decision is passed.
	/// </summary>
	public void CurrentBubble_ZoomButtonClicked()
	{
		HideCurrentBubble();
		Show(CurrentUpdate);
	}

	private void HideCurrentBubble()
	{
		if (CurrentBubble != null)
		{
			CurrentBubble.gameObject.SetActive(value: false);
		}
		DestroyCardsOnMap();
	}

	/// <summary>
	/// Closes one panel per call. An active fragmented panel is only hidden, and its cards are not
	/// cleared; otherwise CurrentUpdatePanel must be non-null.
	/// </summary>
	private void DestroyCurrentUpdate()
	{
		if (FragmentedUpdatePanelController.isActiveAndEnabled)
		{
			FragmentedUpdatePanelController.gameObject.SetActive(value: false);
			return;
		}
		CurrentUpdatePanel.OKButtonClicked -= CurrentUpdate_OKButtonClicked;
		CurrentUpdatePanel.ChoiceSelected -= CurrentUpdate_ChoiceSelected;
		CurrentUpdatePanel.gameObject.SetActive(value: false);
		CurrentUpdatePanel = null;
		DestroyCardsOnMap();
	}

	/// <summary>
	/// Re-showing rebuilds the current update at the new scale, which also replays the notification
	/// sound.
	/// </summary>
	private void UIScaleManager_ScaleChanged(float scaleMultiplier)
	{
		if (CurrentUpdate != null)
		{
			Show(CurrentUpdate, CurrentDecision);
		}
	}

	private void UIManager_ShowUpdateRequested(VisibleUpdate update)
	{
		Show(update);
	}

	private void UIManager_ShowUpdateContextRequested(VisibleUpdate update, UIPoint offsetFromTopLeft, IControlController controller)
	{
		ShowContext(update, offsetFromTopLeft.ToVector2(), controller as ExtendedBehaviour);
	}

	/// <summary>
	/// True only when the update is at the player character's location and every related character
	/// is there too; an empty character list counts as local.
	/// </summary>
	private bool IsDiffLocal(VisibleUpdate update)
	{
		if (update.Location == GameManager.Game.GalaxyView.PlayerCharacter.Location)
		{
			return !update.RelatedCharacterViewList.Any((CharacterView c) => c.Location != update.Location);
		}
		return false;
	}

	/// <summary>
	/// Bubble tier requires no decision, no player character among the related characters, and a
	/// graph not yet in UnbubbleChainSet.
	/// </summary>
	public bool IsBubbleTier(VisibleUpdate update, DecisionView decision)
	{
		if (decision == null && !update.RelatedCharacterViewList.Contains(GameManager.Game.GalaxyView.PlayerCharacter))
		{
			return !UnbubbleChainSet.Contains(update.Graph.ID);
		}
		return false;
	}
}
