/*
 * Shows a horizontal strip of icon buttons, one per current suggestion, once the Suggestions
 * tutorial lock is open; the strip hides itself when there are none. Buttons are created only as
 * more are needed and then reused, each paired with its suggestion in SuggestionViewList, and any
 * left over are deactivated. Clicking one, while the game is static, moves the camera to the
 * suggestion's context object and dispatches its suggested infos.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Modes.Main;
using UnityEngine;
using UnityEngine.EventSystems;

internal class RevisedSuggestionPanelController : GalaxyUpdateLinkedBehaviour {
    public static readonly Vector2 IconSize = new Vector2(32f, 32f);
    private const float Margin = 4f;
    private const float Spacing = 2f;
    private WindowController Window;
    private TextRenderer Label;
    private TooltipController TooltipController;
    private readonly List<SuggestionView> SuggestionViewList = new List<SuggestionView>();

    public Vector2 Size { get; private set; }

    private void Awake() {
        name = "Hints Panel (Uninitialized)";

        Window = UIFactory.CreateWithComponent<WindowController>(gameObject);
        Window.IsDarkBackground = true;
        UIFactory.SetCustomStretch(Window.gameObject, 0f, 0f, 1f, 1f);

        TooltipController = gameObject.AddComponent<TooltipController>();
    }

    public void InitializeRevisedSuggestionPanelController(GameManager gameManager) {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, true);

        Window.InitializeWindowController(GameManager);
        TooltipController.InitializeTooltipController(GameManager);

        name = "Hints Panel";

        UpdateContents();
    }

    public override void UpdateContents() {
        // While locked, the method returns without changing the panel's active state or its
        // buttons.
        if (!GameManager.Game.TutorialStateManager.IsUnlocked(Telmetra.StarDynasties.Engine.RevisedTutorial.TutorialLock.Suggestions)) {
            return;
        }
        var suggestions = GameManager.Game.GalaxyView.Suggestions.ToList();
        if (suggestions.Count == 0) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        // Width is icons plus 2-unit gaps plus a 4-unit margin on each side. For 3 suggestions
        // that is 32·3 + 2·2 + 8 = 108, with a height of 32 + 8 = 40.
        Size = new Vector2(IconSize.x * suggestions.Count + 2f * (suggestions.Count - 1) + 8f, IconSize.y + 8f);
        UIFactory.SetSize(gameObject, Size);
        for (var i = 0; i < suggestions.Count; i++) {
            // A new button is built only when the list is shorter than the index, so buttons from
            // earlier calls are reused.
            if (SuggestionViewList.Count <= i) {
                var buttonController = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
                buttonController.HighlightType = StyledButtonControllerBase.HighlightTypes.Off;
                buttonController.BackColor = new Color(0f, 0f, 0f, 0f);
                buttonController.Clicked += Suggestion_Clicked;
                SuggestionViewList.Add(new SuggestionView { Button = buttonController });
            }
            SuggestionViewList[i].Button.gameObject.SetActive(true);
            // Each button sits at x = 4 + i·34, so the second one starts at 38.
            UIFactory.SetPositionInFixedParent(SuggestionViewList[i].Button.gameObject, new Rect(4f + i * (IconSize.x + Spacing), 4f, IconSize.x, IconSize.y));
            SuggestionViewList[i].Suggestion = suggestions[i];
            var tooltipText = LazyText.Get(suggestions[i].Icon.SubText);
            if (suggestions[i].SuggestedInfos.Any()) {
                // The click hint is added only when the suggestion has related infos to dispatch.
                tooltipText.Append(string.Format("{0}{0}<i>Click for additional related information</i>", System.Environment.NewLine));
            }
            TooltipController.SetTooltipText(SuggestionViewList[i].Button.gameObject, tooltipText);
            SuggestionViewList[i].Button.Icon.SetConcise(suggestions[i].Icon.Image);
        }
        for (var i = suggestions.Count; i < SuggestionViewList.Count; i++) {
            SuggestionViewList[i].Button.gameObject.SetActive(false);
        }
    }

    private void Suggestion_Clicked(object sender, PointerEventData eventData) {
        // Clicks do nothing unless the game is static.
        if (GameManager.Game.IsStatic) {
            // The sender is matched to its view by reference, which finds the suggestion assigned
            // at the last UpdateContents.
            var view = SuggestionViewList.FirstOrDefault(s => ReferenceEquals(s.Button, sender));
            if (view != null) {
                GameManager.EntityViewManager.MoveCamera(view.Suggestion.Icon.ContextObject);
                GameManager.SuggestedInfoDispatcher.Dispatch(view.Suggestion.SuggestedInfos.ToList());
            }
        }
    }

    private class SuggestionView {
        public IPlayerSuggestion Suggestion;
        public IconStyledButtonController Button;
    }
}
