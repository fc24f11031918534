/*
 * Builds the new-game difficulty panel: a dimmed background, Hard, Medium and Easy toggles stacked
 * from the top margin, each with a tooltip, and a title below them. The toggles act as radio
 * buttons. Checking one unchecks the other two and writes Settings.NewGame_Difficulty. Unchecking
 * the only checked toggle re-checks it, so the user cannot clear all three. Positions are derived
 * from the static size vectors, and Size is public for other code.
 */
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using UnityEngine;
using Telmetra.StarDynasties.Engine;

internal class GameSettingsSelector : ExtendedBehaviour
{
    /// <summary>
    /// Public so other code can read the toggles; assigned only in InitializeGameSettingsSelector.
    /// </summary>
    public ToggleController ToggleEasy;
    public ToggleController ToggleMedium;
    public ToggleController ToggleHard;

    private TextRenderer TitleText;
    private TooltipController TooltipController;

    static UnityEngine.Vector2 ToggleSize = new UnityEngine.Vector2(100, 24);
    static UnityEngine.Vector2 TitleSize = new UnityEngine.Vector2(ToggleSize.x * 2f + Spacing.x, 32);
    static UnityEngine.Vector2 Margin = new UnityEngine.Vector2(13, 13);
    static UnityEngine.Vector2 Spacing = new UnityEngine.Vector2(6, 4);
    /// <summary>
    /// Every term is already initialized here, giving (200 + 6 + 26, 72 + 32 + 12 + 26) = (232,
    /// 142).
    /// </summary>
    public static UnityEngine.Vector2 Size = new UnityEngine.Vector2(ToggleSize.x * 2 + Spacing.x + Margin.x * 2, ToggleSize.y * 3 + TitleSize.y + Spacing.y * 3 + Margin.y * 2);

    public void InitializeGameSettingsSelector(UnityEngine.GameObject canvasObject)
    {
        var backgroundImage = UIFactory.CreateWithComponent<UnityEngine.UI.Image>(gameObject);
        // The background covers only the toggle area: height 142 - 32 - 4 = 106. Its width comes
        // from HouseSelector.Size, not from this panel's Size.
        UnityEngine.Rect bgPosition = new UnityEngine.Rect(0, 0, HouseSelector.Size.x, Size.y -  TitleSize.y - Spacing.y);
        UIFactory.SetPositionInFixedParent(backgroundImage.gameObject, bgPosition);
        backgroundImage.SetConcise(new UnityEngine.Color(0f, 0f, 0f, 0.5f));

        // The tooltip controller is attached to this object and given the canvas; each toggle then
        // registers its text with it.
        TooltipController = gameObject.AddComponent<TooltipController>();
        TooltipController.InitializeTooltipController(canvasObject);

        ToggleHard = ToggleController.Create(gameObject);
        // Toggles stack with Spacing.y between them: Hard at y 13, Medium at 13 + 24 + 4 = 41,
        // Easy at 41 + 28 = 69, ending at 93.
        UnityEngine.Rect strongPositionTogglePosition = new UnityEngine.Rect(Margin.x, Margin.y, ToggleSize.x, ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleHard.gameObject, strongPositionTogglePosition);
        ToggleHard.SetText(LazyText.Get("Hard"));
        ToggleHard.SetTextColor(new UnityEngine.Color(0.9f, 0.9f, 0.9f));
        ToggleHard.RestyleMenu();
        // IsChecked is set from Settings before ValueChanged is subscribed, so this initial state
        // runs no handler.
        ToggleHard.IsChecked = Settings.NewGame_Difficulty == Difficulty.Hard;
        ToggleHard.ValueChanged += ToggleStrongPosition_ValueChanged;
        // The localized tooltip is a format string. Hard fills its placeholders with -20, -20, -10
        // and 20, Easy with 20, 20, 10 and 20, and Medium's is used as is.
        TooltipController.SetTooltipText(ToggleHard.gameObject, LazyText.Get(string.Format(Parameters.GetString("Difficulty.Hard.Tooltip"), -20f, -20f, -10f, 20f)));

        ToggleMedium = ToggleController.Create(gameObject);
        UnityEngine.Rect averagePositionTogglePosition = new UnityEngine.Rect(
            strongPositionTogglePosition.xMin,
            strongPositionTogglePosition.yMax + Spacing.y,
            ToggleSize.x,
            ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleMedium.gameObject, averagePositionTogglePosition);
        ToggleMedium.SetText(LazyText.Get("Medium"));
        ToggleMedium.SetTextColor(new UnityEngine.Color(0.9f, 0.9f, 0.9f));
        ToggleMedium.RestyleMenu();
        ToggleMedium.IsChecked = Settings.NewGame_Difficulty == Difficulty.Medium;
        ToggleMedium.ValueChanged += ToggleAveragePosition_ValueChanged;
        TooltipController.SetTooltipText(ToggleMedium.gameObject, LazyText.Get(Parameters.GetString("Difficulty.Medium.Tooltip")));

        ToggleEasy = ToggleController.Create(gameObject);
        UnityEngine.Rect weakPositionTogglePosition = new UnityEngine.Rect(
            strongPositionTogglePosition.xMin,
            averagePositionTogglePosition.yMax + Spacing.y,
            ToggleSize.x,
            ToggleSize.y);
        UIFactory.SetPositionInFixedParent(ToggleEasy.gameObject, weakPositionTogglePosition);
        ToggleEasy.SetText(LazyText.Get("Easy"));
        ToggleEasy.SetTextColor(new UnityEngine.Color(0.9f, 0.9f, 0.9f));
        ToggleEasy.RestyleMenu();
        ToggleEasy.IsChecked = Settings.NewGame_Difficulty == Difficulty.Easy;
        ToggleEasy.ValueChanged += ToggleWeakPosition_ValueChanged;
        TooltipController.SetTooltipText(ToggleEasy.gameObject, LazyText.Get(string.Format(Parameters.GetString("Difficulty.Easy.Tooltip"), 20f, 20f, 10f, 20f)));

        TitleText = TextRenderer.CreateWithinContainer(gameObject);
        TitleText.InitializeTextRenderer(null, TextType.MenuHeader, TMPro.TextAlignmentOptions.Left, LazyText.Get("GAME SETTINGS"));
        // The title sits below the Easy toggle at y = 93 + 4 + 13 = 110 with height 32, ending at
        // 142 = Size.y, and spans Size.x.
        UnityEngine.Rect titlePosition = new UnityEngine.Rect(0, weakPositionTogglePosition.yMax + Spacing.y + Margin.y, Size.x, TitleSize.y);
        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, titlePosition);
    }

    /// <summary>
    /// Handles ToggleHard, reading every toggle's IsChecked rather than isOn. If unchecking the
    /// other two raises their ValueChanged, their handlers find Hard still checked and do nothing.
    /// </summary>
    private void ToggleStrongPosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleHard.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleMedium.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Hard;
        }
        else if (!ToggleEasy.IsChecked && !ToggleMedium.IsChecked)
        {
            // Reached when Hard was just unchecked and neither other toggle is on. It is
            // re-checked through SetCheckedSilent, and Settings is left unchanged.
            ToggleHard.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Same pattern for ToggleMedium: checking it clears Easy and Hard and stores
    /// Difficulty.Medium.
    /// </summary>
    private void ToggleAveragePosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleMedium.IsChecked)
        {
            ToggleEasy.IsChecked = false;
            ToggleHard.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Medium;
        }
        else if (!ToggleEasy.IsChecked && !ToggleHard.IsChecked)
        {
            ToggleMedium.SetCheckedSilent(true);
        }
    }

    /// <summary>
    /// Same pattern for ToggleEasy: checking it clears Medium and Hard and stores Difficulty.Easy;
    /// clearing it while alone re-checks it.
    /// </summary>
    private void ToggleWeakPosition_ValueChanged(object sender, bool isOn)
    {
        if (ToggleEasy.IsChecked)
        {
            ToggleMedium.IsChecked = false;
            ToggleHard.IsChecked = false;

            Settings.NewGame_Difficulty = Difficulty.Easy;
        }
        else if (!ToggleMedium.IsChecked && !ToggleHard.IsChecked)
        {
            ToggleEasy.SetCheckedSilent(true);
        }
    }
}
