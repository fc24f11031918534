/*
 * Shows a prompt panel whenever the game asks the player to pick a star system, and hands the pick
 * back to the game. The request event stores the candidates and the request, then queues the work
 * of showing and sizing the panel. The external hover and focus calls use that stored request to
 * show information about a system and to accept a valid candidate. Cancel sends a null choice.
 * Both accepting and cancelling hide the panel and empty the candidate list, so later focus calls
 * are ignored until the next request.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

internal class ChooseSystemPanelController : ExtendedBehaviour {
    private const float Width = 240f;
    private static readonly Vector2 ButtonSize = new Vector2(64f, 24f);
	private const float MessageHeight = 64f;
	private const float Margin = 4f;
	private const float InfoSpacing = 6f;

    private static log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ChooseSystemPanelController));

    private GameManager GameManager;
    private WindowController Window;
	private TextRenderer Message;
	private TextRenderer Info;
	private TextStyledButtonController CancelButton;

	/// <summary>
	/// Holds the latest request. It is never cleared, so the hover handler also checks that the
	/// panel is active.
	/// </summary>
	private PlayerChooseStarSystemRequestEventArgs LastEvent;

	/// <summary>
	/// The private list is replaced on each request; callers see only the read-only wrapper over
	/// it.
	/// </summary>
	private List<StarSystemView> _ChooseSystemList = new List<StarSystemView>();
	public IList<StarSystemView> ChooseSystemList { get; private set; }
	private StarSystemView LastHoveredSystem;
	
	private void Awake() {
		name = "Choose System Panel";
		ChooseSystemList = _ChooseSystemList.AsReadOnly();

		Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
		UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);
		
		Message = TextRenderer.CreateWithinContainer(gameObject);
		Info = TextRenderer.CreateWithinContainer(gameObject);
		Info.margin = Vector4.zero;
        CancelButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);
	}

	new public void InitializeChooseSystemPanelController(GameManager gameManager) {
		GameManager = gameManager;

		Window.InitializeWindowController(GameManager, WindowBackgroundController.ShadowType.Normal,
            WindowBackgroundController.SigilType.None, false, WindowController.HeaderType.Simple, true, false);
        Window.IsDarkBackground = true;
        Message.InitializeTextRenderer(GameManager, TextType.Header, textColor: ColorLibrary.Header.ToColor());
		Message.margin = new Vector4(16f, 16f, 16f, 16f);
		Info.InitializeTextRenderer(GameManager, TextType.MinorTableValue);
		CancelButton.Text = "CANCEL";
        CancelButton.Clicked += CancelButton_Clicked;

        GameManager.Game.PlayerChooseStarSystemRequested += Game_PlayerChooseStarSystemRequested;

		gameObject.SetActive(false);
	}

	public void OnHoverStarSystem(StarSystemView starSystem, bool show) {
		if (gameObject.activeSelf && LastEvent != null) {
			if (!show) {
				// Clears the info only when the pointer leaves the system it most recently
				// entered, so a late exit from an older system cannot wipe the info for the
				// current one.
				if (starSystem == LastHoveredSystem) {
					Info.SetText(LazyText.Get(null));
					UpdateSize(LastEvent.CanCancel);
				}
			}
			else {
				var infoText = LazyText.Get(null);
				LastEvent.AppendInfo(starSystem, infoText);
				Info.SetText(infoText);
				UpdateSize(LastEvent.CanCancel);

				LastHoveredSystem = starSystem;
			}
		}
	}

	/// <summary>
	/// Only a system from the current candidate list that the request also reports as valid is
	/// accepted. An empty list, after a choice or cancel, makes every call a no-op.
	/// </summary>
	public void OnFocusStarSystem(StarSystemView starSystem) {
		if (_ChooseSystemList.Contains(starSystem)&&LastEvent.IsValid(starSystem)) {
				gameObject.SetActive(false);
				_ChooseSystemList.Clear();
				GameManager.Game.SetPlayerStarSystemChoice(starSystem);
		}
	}

	private void Game_PlayerChooseStarSystemRequested(object sender, PlayerChooseStarSystemRequestEventArgs e) {

		_ChooseSystemList.Clear();
		MemoryHelper.AddFromList(_ChooseSystemList, e.CandidateList);
		// Text and the cancel flag are copied into locals so the queued action uses this request's
		// values even if LastEvent is replaced before it runs.
		var text = e.Text;
        var canCancel = e.CanCancel;
		LastEvent = e;

        Log.Info("Engine Event: Player Choosing System");
        // Showing and laying out the panel is deferred to MainManager.ActionQueue instead of being
        // done inside the engine event.
        MainManager.ActionQueue.Add(() => {
            GameManager.OnGalaxyUpdated();
            gameObject.SetActive(true);
            Message.SetText(text);
            Info.SetText(LazyText.Get(null));
            if (canCancel) { CancelButton.gameObject.SetActive(true); }
            else { CancelButton.gameObject.SetActive(false); }

            UpdateSize(canCancel);
        });
	}
	
	private void CancelButton_Clicked(object sender, PointerEventData eventData) {
			gameObject.SetActive(false);
			_ChooseSystemList.Clear();
		    GameManager.Game.SetPlayerStarSystemChoice(null);
	}

	/// <summary>
	/// The height is 64 for the message, plus the info text's preferred height, plus 6, plus 24
	/// when cancel is allowed. For example, 40 of info text with cancel gives 64 + 40 + 6 + 24 =
	/// 134.
	/// </summary>
	private void UpdateSize(bool canCancel) {
		var size = new Vector2(Width, MessageHeight + Info.GetPreferredValues().y + InfoSpacing + (canCancel?ButtonSize.y:0));
		UIFactory.SetSize(gameObject, size);
		UIFactory.SetPositionFromTopMiddle(gameObject, 0f, -10f);
		// Without cancel this stays Rect.zero, so the info starts at y = 6. With cancel, the
		// button is centred at x = (240 - 64) / 2 = 88, y = 4, and the info starts at 4 + 24 + 6 =
		// 34.
		var canceButtonRect = Rect.zero;
        if (canCancel) {
            canceButtonRect = new Rect(
                (size.x - ButtonSize.x) * .5f, Margin,
                ButtonSize.x, ButtonSize.y);
            UIFactory.SetPositionInFixedParent(CancelButton.gameObject, canceButtonRect);
        }
		var infoRect = new Rect(
			0f, canceButtonRect.yMax + InfoSpacing,
			size.x, Info.GetPreferredValues().y);
		UIFactory.SetPositionInFixedParent(Info.ContainerObject, infoRect);
		var messageRect = new Rect(0f, infoRect.yMax, size.x, MessageHeight);
		UIFactory.SetPositionInFixedParent(Message.ContainerObject, messageRect);
	}
}
