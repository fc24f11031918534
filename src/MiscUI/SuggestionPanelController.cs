/*
 * Shows the galaxy view's current suggestions as a grid of icon buttons under a "Hints" label, and
 * hides the panel when there are none. Awake builds the background, label and tooltip controller;
 * InitializeSuggestionPanelController then links them to the game manager and calls
 * UpdateContents, which lays everything out again. Buttons are pooled in SuggestionViewList and
 * reused by index, so each button keeps its click handler while its suggestion changes. A click
 * moves the camera and dispatches that suggestion's infos, but only while the game is static.
 */
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

internal class SuggestionPanelController : GalaxyUpdateLinkedBehaviour
{
    // Size/layout
    private const int NumCols = 4;
    /// <summary>
    /// Read once from the label font config; GetPanelHeight also uses it.
    /// </summary>
    public static readonly float LabelHeight = TextRenderer.FontConfigMap[TextType.Label].MinimumPixelHeight;
    private static readonly Vector2 IconSize = new Vector2(32f, 32f);
    private const float Margin = 4f;
    private const float Spacing = 2f;
    public const float PanelWidth = 136f;
    /// <summary>
    /// Places the panel to the left of the strategy panel, with a 16 pixel gap.
    /// </summary>
    public static readonly Vector2 PositionFromTopRight = new Vector2(-1f * (StrategyPanelController.PanelSize.x + 16f), 0f);

    // Components
    private TextRenderer Label;
    /// <summary>
    /// Only grows: entries past the current suggestion count are hidden, not removed.
    /// </summary>
    private List<SuggestionView> SuggestionViewList = new List<SuggestionView>();
    private class SuggestionView
    {
        public IPlayerSuggestion Suggestion;
        public ButtonController Button;
    }
    private TooltipController TooltipController;

    // Create and initialize
    private void Awake()
    {
        // Note why this is uninitialized
        name = "Hints Panel (Uninitialized)";

        // Add general panel background
        UIFactory.AddGeneralBackground(gameObject);

        // Instantiate components
        Label = TextRenderer.CreateWithinContainer(gameObject);
        TooltipController = gameObject.AddComponent<TooltipController>();
    }

    public void InitializeSuggestionPanelController(GameManager gameManager)
    {
        // Initialize GameManagerLinkedBehaviour chain
        InitializeGalaxyUpdateLinkedBehaviour(gameManager, true);


        // Label setup
        TooltipController.InitializeTooltipController(GameManager);
        Label.InitializeTextRenderer(GameManager, TextType.Label, TextAlignmentOptions.Center, LazyText.Get("Hints"), TextLinkMode.Inactive);

        // Set pooled name
        name = "Hints Panel";

        // Update widgets
        UpdateContents();
    }
    public override void UpdateContents()
    {
        // Show suggestions
        var suggestionList = GameManager.Game.GalaxyView.Suggestions.ToList();
        // An empty list hides the whole panel and leaves the pooled buttons as they were.
        if (suggestionList.Count == 0)
        {
            // Trigger Deactivated event
            gameObject.SetActive(false);
        }
        else
        {
            // If not already active, trigger Activated event
            gameObject.SetActive(true);

            // Number of rows
            var numRows = suggestionList.Count / NumCols + Mathf.Min(1, suggestionList.Count % NumCols);

            // Layout
            UIFactory.SetSize(gameObject, new Vector2(IconSize.x * NumCols + 2 * Margin, GetPanelHeight(numRows)));
            UIFactory.SetPositionFromTopRight(gameObject, PositionFromTopRight.x, PositionFromTopRight.y);
            // The label sits past the icon rows: with 2 rows its y offset is 2*32+4+2 = 70.
            UIFactory.SetPositionInFixedParent(Label.ContainerObject, new Rect(Margin, numRows * IconSize.y + Margin + Spacing, IconSize.x * NumCols, LabelHeight));

            for (var i = 0; i < suggestionList.Count; i++)
            {
                // Create a button for this index if none exists yet
                if (SuggestionViewList.Count <= i)
                {
                    var b = UIFactory.CreateWithComponent<ButtonController>(gameObject);
                    // The handler is attached once, when the button is created, so reuse never
                    // adds it twice.
                    b.Clicked += Suggestion_Clicked;
                    SuggestionViewList.Add(new SuggestionView
                    {
                        Button = b
                    });
                }
                // Reactivation is needed because an earlier update with fewer suggestions may have
                // hidden this pooled button.
                SuggestionViewList[i].Button.gameObject.SetActive(true);
                // Row 0 gets the largest y offset. With 6 suggestions numRows is 6/4 + min(1, 2) =
                // 2, so i = 5 lands at x = 1*32+4 = 36 and y = (2-1-1)*32+4 = 4.
                UIFactory.SetPositionInFixedParent(SuggestionViewList[i].Button.gameObject, new Rect(
                    (i % NumCols) * IconSize.x + Margin,
                    (numRows - (i / NumCols) - 1) * IconSize.y + Margin,
                    IconSize.x,
                    IconSize.y));
                SuggestionViewList[i].Suggestion = suggestionList[i];
                TooltipController.SetTooltipText(SuggestionViewList[i].Button.gameObject, suggestionList[i].Icon.SubText);

                SuggestionViewList[i].Button.SetImage(suggestionList[i].Icon.Image);
            }
            // Surplus buttons are hidden but keep their old Suggestion reference.
            for (var i = suggestionList.Count; i < SuggestionViewList.Count; i++)
            {
                SuggestionViewList[i].Button.gameObject.SetActive(false);
            }
        }
    }
    public static float GetPanelHeight(int numRows)
    {
        // For 2 rows: 64 + LabelHeight + 8 + 2.
        return IconSize.y * numRows + LabelHeight + 2 * Margin + Spacing;
    }

    private void Suggestion_Clicked(object sender, PointerEventData eventData)
    {
        // Clicks do nothing unless the game is static.
        if (GameManager.Game.IsStatic)
        {
            // Finds the view that owns the clicked button by reference identity.
            var suggestion = SuggestionViewList.FirstOrDefault(s => ReferenceEquals(s.Button, sender));
            if (suggestion != null)
            {
                // Move the camera to the source object
                GameManager.EntityViewManager.MoveCamera(suggestion.Suggestion.Icon.ContextObject);
                // Dispatch events
                GameManager.SuggestedInfoDispatcher.Dispatch(suggestion.Suggestion.SuggestedInfos.ToList());
            }
        }
    }
}
