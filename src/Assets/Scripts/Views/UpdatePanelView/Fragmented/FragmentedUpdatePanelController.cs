/*
 * Shows one update on the map with an update box, up to four character cards grouped by location,
 * a crosshair on the update's location and a camera move to a computed position.
 * InitializeFragmentedUpdatePanelController must run before anything else: it builds an overlay
 * canvas under the map manager's object, plus the hidden card holders, crosshair and update box.
 * SetUpdate stores the update and decision, asks RevisedUpdateFragmentPositioner for anchors and a
 * camera position, then fills the box and cards. The stored state lets OnModeChanged and UI scale
 * changes run SetUpdate again. OK presses from the keyboard or the box, and choice selections, are
 * passed on as events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using UnityEngine;
using UnityEngine.UI;

// Controller for the FragmentedUpdatePanel.  This is used at all scales.
internal class FragmentedUpdatePanelController : ExtendedBehaviour, IUpdateBoxContainer
{
	private const string GameObjectName = "Fragmented Update Panel Controller";
	/// <summary>
	/// Sets how many card holders are created and the starting capacity of the pooled lists.
	/// Locations beyond this count get no card.
	/// </summary>
	private const int MaxCards = 4;	// The maximum number of cards that can be shown on the map.
	private static readonly ILog Log = LogManager.GetLogger(typeof(FragmentedUpdatePanelController));

	// Input properties
	private GameManager GameManager;
	public VisibleUpdate VisibleUpdate { get; private set; }
	private DecisionView Decision;
	private bool IsShowingOnlySummary;
	private bool IsUnbubbling;

	// State variables:
	private Canvas FragmentedUpdateCanvas;
	private List<CardMapHolder> CardHolderList = new List<CardMapHolder>();
	private UpdateBoxController UpdateBoxController;
	private SideUpdateController SideUpdateController;
	private Image FocusImage;

	// Events
	public event Action OKButtonClicked;
	public event Action ChoiceSelected;
	public event Action UpdateUnbubbled;

	// Init methods
	private void Awake()
	{
		name = GameObjectName;

		// Subscribed in Awake and removed in OnDestroy. The handler uses FragmentedUpdateCanvas,
		// which is only assigned by InitializeFragmentedUpdatePanelController.
		MainManager.UIScaleManager.ScaleChanged += MainManager_UIScaleManager_ScaleChanged;
	}

	public void InitializeFragmentedUpdatePanelController(GameManager gameManager)
	{
		GameManager = gameManager;

		FragmentedUpdateCanvas = UIFactory.CreateWithComponent<Canvas>("Fragmented Update Canvas", GameManager.MapManager.gameObject);

		FragmentedUpdateCanvas.gameObject.AddComponent<CanvasScaler>();
		// Starts at the current multiplier. Later changes arrive through
		// MainManager_UIScaleManager_ScaleChanged.
		FragmentedUpdateCanvas.scaleFactor = MainManager.UIScaleManager.ScaleMultiplier;

		FragmentedUpdateCanvas.gameObject.AddComponent<GraphicRaycaster>();

		UIFactory.SetCustomStretch(FragmentedUpdateCanvas.gameObject, 0, 0, 1, 1);

		FragmentedUpdateCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		FragmentedUpdateCanvas.pixelPerfect = false;
		FragmentedUpdateCanvas.sortingOrder = 1;
		GameManager.MapCameraMovement.RegisterBlockingCanvas(FragmentedUpdateCanvas);

		FocusImage = UIFactory.CreateWithComponent<Image>("Focus Image", FragmentedUpdateCanvas.gameObject);
		FocusImage.SetConcise(ColorLibrary.UIHighlighted.ToColor(), MainManager.ResourceManager.GetImage("mapcrosshairs"));
		// Keeps the crosshair from catching pointer input meant for the map or cards beneath it.
		FocusImage.raycastTarget = false;
		FocusImage.gameObject.SetActive(false);

		// Initialize cards
		for (int i = 0; i < MaxCards; i++)
		{
			// Holders are created once and left hidden. SetUpdate activates only as many as there
			// are locations.
			CardMapHolder card = UIFactory.CreateWithComponent<CardMapHolder>(FragmentedUpdateCanvas.gameObject);
			card.InitializeCardMapHolder(GameManager);
			card.gameObject.SetActive(false);
			CardHolderList.Add(card);
		}

		{
			UpdateBoxController = UIFactory.CreateWithComponent<UpdateBoxController>(FragmentedUpdateCanvas.gameObject);
			UpdateBoxController.OKButtonClicked += UpdateBoxController_OKButtonClicked;
			// The OK handler is attached before initialization, and this object is passed as the
			// IUpdateBoxContainer.
			UpdateBoxController.InitializeUpdateBoxController(GameManager, this);
			UpdateBoxController.gameObject.SetActive(false);
		}
	}

	// Overall:
	private void OnDisable()	// Prevent lingering gameobjects.
	{
		// These objects sit under FragmentedUpdateCanvas, which is parented to the map manager and
		// not to this object, so disabling this object would not hide them by itself. SetUpdate
		// turns them back on.
		FocusImage.gameObject.SetActive(false);
		UpdateBoxController.gameObject.SetActive(false);

		for (int i = 0; i < CardHolderList.Count; i++)
		{
			CardHolderList[i].gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		MainManager.UIScaleManager.ScaleChanged -= MainManager_UIScaleManager_ScaleChanged;
	}

	private void Update()
	{
		// Keyboard confirm is ignored while the feedback form shows, and also while a decision is
		// pending, because a decision is closed through Choice_Selected.
		if (!MainManager.IsShowingFeedbackForm())
		{
			if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				if (Decision == null && OKButtonClicked != null)
				{
					OKButtonClicked();
				}
			}
		}

		// Runs every frame so the crosshair follows the camera while it moves.
		PositionFocusImage();
	}

	// Master methods:
	public void Unbubble(VisibleUpdate update, DecisionView decision)
	{
		// Shows the full view, not the summary, and uses the shorter 0.5 s camera move, then
		// raises UpdateUnbubbled.
		SetUpdate(update, decision, false, true);
		if (UpdateUnbubbled != null)
		{
			UpdateUnbubbled();
		}
	}

	public void OnModeChanged()
	{
		// In side event mode the box moves to the game's overlay canvas and no longer follows a
		// map anchor. Otherwise it returns to this canvas.
		if (Settings.Prototyping_NewEventSystem_SideEvent)
		{
			UpdateBoxController.gameObject.SetParent(GameManager.OverlayCanvas);
		}
		else
		{
			UpdateBoxController.gameObject.SetParent(FragmentedUpdateCanvas.gameObject);
		}

		// Re-lays out the stored update and decision with showOnlySummary false.
		SetUpdate(VisibleUpdate, Decision, false);
	}

	public void SetUpdate(VisibleUpdate update, DecisionView decision, bool showOnlySummary, bool unbubbling = false)
	{
		VisibleUpdate = update;
		Decision = decision;
		IsShowingOnlySummary = showOnlySummary;
		IsUnbubbling = unbubbling;

		// Move the map into position:
		RevisedUpdateFragmentPositioner.Position position = RevisedUpdateFragmentPositioner.FindBestPosition(update, decision, GameManager.MapCameraMovement.Camera, UpdateBoxController, UpdateBoxController.LockedDragOffset, !Settings.Prototyping_NewEventSystem_SideEvent, showOnlySummary);

		{	// Update Box
			if (Settings.Prototyping_NewEventSystem_SideEvent)
			{
				UpdateBoxController.gameObject.SetActive(true);
				UpdateBoxController.SetUpdate(update, decision, showOnlySummary, false);
			}
			else
			{
				UpdateBoxController.gameObject.SetActive(true);
				// On the map the box receives true and a map anchor from the computed position. In
				// side mode it receives false and no anchor.
				UpdateBoxController.SetUpdate(update, decision, showOnlySummary, true);
				UpdateBoxController.SetMapAnchor(position.UpdateBoxMapAnchor);
			}
		}

		{	// Cards on the Map
			using (PooledList<StarSystemView> allLocationList = PooledList<StarSystemView>.Get(MaxCards))
			{
				using (PooledList<CharacterView> charactersInLocationList = PooledList<CharacterView>.Get(MaxCards))
				{
					// Get all CharacterStates with given location
					for (int i = 0; i < update.RelatedCharacterViewList.Count; i++)
					{
						// Collects distinct locations in first-seen order. For example, characters
						// A and B at X and C at Y give [X, Y]: holder 0 shows A and B, and holder
						// 1 shows C.
						if (!allLocationList.Contains(update.RelatedCharacterViewList[i].Location))
						{
							allLocationList.Add(update.RelatedCharacterViewList[i].Location);
						}
					}

					// Index i pairs a location with entry i of CardOnMapAnchorList and
					// CardOnMapOffsetList, so those lists need at least min(locations, MaxCards)
					// entries.
					for (int i = 0; i < allLocationList.Count && i < CardHolderList.Count; i++)
					{
						charactersInLocationList.Clear();
						for (int j = 0; j < update.RelatedCharacterViewList.Count; j++)
						{
							if (update.RelatedCharacterViewList[j].Location == allLocationList[i])
							{
								charactersInLocationList.Add(update.RelatedCharacterViewList[j]);
							}
						}

						CardHolderList[i].gameObject.SetActive(true);
						CardHolderList[i].Set(
							position.CardOnMapAnchorList[i],
							position.CardOnMapOffsetList[i],
							update,
							charactersInLocationList);
					}

					// Hides the unused holders. When there are more locations than holders, this
					// loop does not run.
					for (int i = allLocationList.Count; i < CardHolderList.Count; i++)
					{
						CardHolderList[i].gameObject.SetActive(false);
					}
				}
			}
		}

		// PositionFocusImage reads VisibleUpdate.Location only while the image is active, so
		// hiding it here keeps a null location from being used.
		if (VisibleUpdate.Location == null)
		{
			FocusImage.gameObject.SetActive(false);
		}
		else
		{
			FocusImage.gameObject.SetActive(true);
			PositionFocusImage();
		}

		// Unbubbling moves the camera in 0.5 s; other updates take 1.5 s.
		float cameraMoveRequestTime = unbubbling ? 0.5f : 1.5f;
		GameManager.MapCameraMovement.SetMoveRequest(
			position.CameraPosition,
			cameraMoveRequestTime);
	}

	private void MainManager_UIScaleManager_ScaleChanged(float scaleMultiplier)
	{
		FragmentedUpdateCanvas.scaleFactor = scaleMultiplier;

		// Positions on the canvas depend on the scale, so the shown update is laid out again, but
		// only while this object is active.
		if (base.gameObject.activeInHierarchy)
		{
			SetUpdate(VisibleUpdate, Decision, IsShowingOnlySummary, IsUnbubbling);
		}
	}

	// Button handlers
	private void UpdateBoxController_OKButtonClicked()
	{
		if (OKButtonClicked != null)
		{
			OKButtonClicked();
		}
	}

	public void Choice_Selected(DecisionView.ChoiceView choiceView)
	{
		// Requires a non-null Decision, which holds whenever choices are shown.
		Decision.SetChoice(choiceView);
		if (ChoiceSelected != null)
		{
			ChoiceSelected();
		}
	}

	public void Choice_MousedOver(DecisionView.ChoiceView choiceView)
	{
		var autoFocusSetting = Settings.AutoFocusOnDecisions;
		// With On, panels are always suggested. With OnlyInStoryMode, they are suggested only
		// while the game is in story mode.
		if (autoFocusSetting == Settings.AutoFocusOnDecisionsSetting.On ||
			(autoFocusSetting == Settings.AutoFocusOnDecisionsSetting.OnlyInStoryMode && GameManager.Game.IsInStoryMode))
		{
			if (Log.IsInfoEnabled) Log.Info("Showing suggested panels for " + choiceView);
			GameManager.SuggestedInfoDispatcher.Dispatch(choiceView.SuggestedInfo.ToList());
		}
	}

	// Lesser helper methods:
	private void PositionFocusImage()
	{
		if (FocusImage.gameObject.activeInHierarchy)
		{
			Camera camera = GameManager.MapCameraMovement.Camera;
			// The 48×48 crosshair is centred by subtracting half its size: a screen point of (500,
			// 300) puts its bottom-left at (476, 276).
			Vector2 focusImagePosition = camera.WorldToScreenPoint(VisibleUpdate.Location.GetPosition()).Scale();
			UIFactory.SetSize(FocusImage.gameObject, new Vector2(48, 48));
			UIFactory.SetPositionFromBottomLeft(
				FocusImage.gameObject,
				focusImagePosition.x - 24,
				focusImagePosition.y - 24);
		}
	}
}
