/*
 * Builds and lays out a compact data card for one star system: a clipped colony picture tinted by
 * the ruling house, a ruler portrait, infrastructure and tax lines, a separator and a name line.
 * Awake creates the child objects, and InitializeStarSystemSummaryDataController sets up the
 * galaxy-update link and sizes and places them. Set binds a star system view, chooses the sprites
 * and tint, then calls UpdateContents. UpdateContents, which the base class may also call,
 * rebuilds the texts and tooltips from the bound view.
 */
using Telmetra.StarDynasties.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using UnityEngine.EventSystems;

internal class StarSystemSummaryDataController : GalaxyUpdateLinkedBehaviour {

    // =====================================================================
    #region Inspector Fields
    // =====================================================================

    private TextRenderer StarNameFaction;
    private Image Seperator;
    private TextRenderer EconText;
    private TextRenderer TaxText;
    /// <summary>
    /// Parent of the colony image and its overlay; its RectMask2D clips both 16:9 images to the
    /// container's bounds.
    /// </summary>
    private GameObject ColonyImageContainer;
    private Image ColonyImage;
    private Image ColonyOverlayImage;
    private DecoratedPortraitController RulerPortrait;

    /// <summary>
    /// The <see cref="Views.StarSystemView"/> bound to this controller.
    /// </summary>
    private StarSystemView StarSystem;

    #endregion
    // =====================================================================

    private void Awake() {
        name = "Data Card";

        // Star name/faction
        StarNameFaction = TextRenderer.CreateWithinContainer(gameObject);

        // Seperator
        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", gameObject).SetConcise(ColorManager.HighlightSecondary);

        // Econ text
        EconText = TextRenderer.CreateWithinContainer(gameObject);
        // Clicking the infrastructure line opens the codex at the topic its tooltip also links to;
        // the tax line below does the same for the tax topic.
        EconText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += EconText_Clicked;
        TaxText = TextRenderer.CreateWithinContainer(gameObject);
        TaxText.ContainerObject.GetAddComponent<PointerClickHandler>().PointerClicked += TaxText_Clicked;

        // Colony image
        ColonyImageContainer = UIFactory.CreateEmpty("Masked Colony Image", gameObject);
        // Clips any part of the colony images that extends past this container.
        ColonyImageContainer.AddComponent<RectMask2D>();
        ColonyImage = UIFactory.CreateWithComponent<Image>("Colony Image", ColonyImageContainer);
        ColonyOverlayImage = UIFactory.CreateWithComponent<Image>("Colony Image Overlay", ColonyImageContainer);
        // The border is created after both images, so as the last sibling it draws on top of them,
        // stretched over the whole container.
        var backgroundBorder = UIFactory.CreateWithComponent<Image>("Background Border", ColonyImageContainer)
            .SetConcise(ColorManager.HighlightSecondary, UIFactory._TooltipBorderSpriteThin, null, Image.Type.Sliced);
        UIFactory.SetCustomStretch(backgroundBorder.gameObject, 0f, 0f, 1f, 1f);
        // Keeps the border from catching pointer events meant for what lies beneath it.
        backgroundBorder.raycastTarget = false;

        // Ruler portrait
        RulerPortrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
    }

    // =====================================================================

    #region Initializers
    // =====================================================================

    /// <summary>
    /// Initialize the controller.
    /// </summary>
    /// <param name="gameManager">The <see cref="GameManager"/> instance.</param>
    /// <param name="size">Size of the data region.</param>
    /// <param name="textHeight">Height of each text field.</param>
    /// <param name="spacing">Spacing between child elements.</param>
    public void InitializeStarSystemSummaryDataController(GameManager gameManager, Vector2 size, float textHeight, Vector2 spacing) {

        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        // The colony image takes whatever height is left after two text rows, the one-pixel
        // separator and three spacing gaps, so the stacked rows fill size.y exactly. Example: size
        // (300, 120), textHeight 16, spacing (4, 4) gives 120 - 32 - 1 - 12 = 75.
        float colonyImageHeight = size.y - textHeight * 2f - 1f - spacing.y * 3f;
        // The container gets the width left beside a square portrait of the same height plus one
        // gap: 300 - 75 - 4 = 221 in the example.
        Rect colonyImageContainerRect = new Rect(0f, 0f, size.x - colonyImageHeight - spacing.x, colonyImageHeight);
        UIFactory.SetPositionInFixedParent(ColonyImageContainer, colonyImageContainerRect);
        // Both images keep a 16:9 ratio at the container height and are centred horizontally, so
        // if wider than the container the mask trims equal amounts from each side; in the example
        // the width is about 133.3 and x is (221 - 133.3) / 2, about 43.8.
        UIFactory.SetPositionInFixedParent(ColonyImage.gameObject, new Rect((colonyImageContainerRect.width - colonyImageHeight * 16f / 9f) / 2f, 0f, colonyImageHeight * 16f / 9f, colonyImageHeight));
        UIFactory.SetPositionInFixedParent(ColonyOverlayImage.gameObject, new Rect((colonyImageContainerRect.width - colonyImageHeight * 16f / 9f) / 2f, 0f, colonyImageHeight * 16f / 9f, colonyImageHeight));

        // Position ruler portrait
        var rulerPortraitRect = new Rect(colonyImageContainerRect.xMax + spacing.x, 0f, colonyImageHeight, colonyImageHeight);
        // The portrait starts one gap after the container, so its right edge lands on size.x: 221
        // + 4 + 75 = 300.
        UIFactory.SetPositionInFixedParent(RulerPortrait.gameObject, rulerPortraitRect);
        RulerPortrait.InitializeDecoratedPortraitController(gameManager, true, true, true, true, false);

        // Position econ/tax text
        var econTaxRect = new Rect(0f, colonyImageContainerRect.yMax + spacing.y, size.x, textHeight);
        // The row is split 65/35 with no gap: infrastructure takes the left 195 and tax the right
        // 105 when size.x is 300.
        var econRect = new Rect(econTaxRect.xMin, econTaxRect.yMin, econTaxRect.width * 0.65f, econTaxRect.height);
        var taxRect = new Rect(econTaxRect.xMax - econTaxRect.width * 0.35f, econTaxRect.yMin, econTaxRect.width * 0.35f, econTaxRect.height);
        UIFactory.SetPositionInFixedParent(EconText.ContainerObject, econRect);
        UIFactory.SetPositionInFixedParent(TaxText.ContainerObject, taxRect);
        // Both value lines use TooltipOnly links, and their clicks go through the
        // PointerClickHandler added in Awake; the name line below uses TextLinkMode.Active
        // instead.
        EconText.InitializeTextRenderer(gameManager, TextType.StrategicSystemLabel, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
        TaxText.InitializeTextRenderer(gameManager, TextType.StrategicSystemLabel, TextAlignmentOptions.Right, null, TextLinkMode.TooltipOnly);

        // Position seperator
        var seperatorRect = new Rect(0f, econTaxRect.yMax + spacing.y, size.x, 1f);
        // Each row starts one spacing gap after the previous one ends: separator at 75 + 4 + 16 +
        // 4 = 99, name line at 100 + 4 = 104, ending at 120, which equals size.y.
        UIFactory.SetPositionInFixedParent(Seperator.gameObject, seperatorRect);

        // Position star name/faction
        var starNameFactionRect = new Rect(0f, seperatorRect.yMax + spacing.y, size.x, textHeight);
        UIFactory.SetPositionInFixedParent(StarNameFaction.ContainerObject, starNameFactionRect);
        StarNameFaction.InitializeTextRenderer(gameManager, TextType.StrategicSystemLabel, TextAlignmentOptions.Left, null, TextLinkMode.Active);
        // Long names are cut with an ellipsis instead of spilling out of the fixed row height.
        StarNameFaction.overflowMode = TextOverflowModes.Ellipsis;
    }

    #endregion
    // =====================================================================

    /// <summary>
    /// Update contents.
    /// </summary>
    public override void UpdateContents() {

        // StarSystem is read without a null check, so Set must have bound a view before this runs.
        base.UpdateContents();

        // If the star is not populated, update text fields only
        if (!StarSystem.IsPopulated) {
            // An unpopulated system shows only the derelict label, with both value lines blanked.
            StarNameFaction.SetText(LazyText.Get("Derelict Colony"));
            EconText.SetText(LazyText.Empty);
            TaxText.SetText(LazyText.Empty);
            return;
        }

        // Star name/faction.
        var lazyTextBuilder = LazyText.Get();
        // A capital system is labelled as capital of its faction; every other populated system is
        // labelled as a member.
        if (StarSystem.IsCapitalSystem) {
            lazyTextBuilder.Append("Capital of ", StarSystem.Faction);
        }
        else {
            lazyTextBuilder.Append("Member of ", StarSystem.Faction);
        }
        StarNameFaction.SetText(lazyTextBuilder);

        // Econ
        EconText.SetText(LazyText.Get("Infrastructure: ").AppendNeutral(StarSystem.InfrastructureLevel));
        // The tooltip embeds the current loot value and ends with a link to the same codex topic
        // the click handler opens.
        var econLazyText = LazyText.Get("The infrastructure level of the colony determines the base wealth generated, its maximum supported military fleet, and its maximum loot level (currently ", StarSystem.Loot, ")");
        econLazyText.AppendClickForTopic("infrastructure");
        EconText.SetBackingTooltipText(econLazyText);

        // Tax
        if (StarSystem.IsCapitalSystem && !StarSystem.Faction.IsVassalFaction) {
            // The capital of a faction that is not a vassal has no master to pay, so the tax line
            // is blanked and its tooltip removed.
            TaxText.SetText(LazyText.Get());
            TaxText.SetBackingTooltipText(null);
        }
        else {
            // The rate is scaled by 100 and shown with a percent sign, so 0.15 reads as 15%.
            TaxText.SetText(LazyText.Get("Tax: ").AppendNeutral(StarSystem.EffectiveTaxRate * 100f, 0, "%"));
            // Reaching this branch as a capital means the faction is a vassal, so the league's
            // current archon is named as master; for any other system it is the faction's current
            // leader.
            var taxLazyText = LazyText.Get("Shows the amount of tax that ", StarSystem.CurrentRuler, " pays to their master, ", StarSystem.IsCapitalSystem ? StarSystem.League.CurrentArchon : StarSystem.Faction.CurrentLeader);
            taxLazyText.AppendClickForTopic("tax");
            TaxText.SetBackingTooltipText(taxLazyText);
        }
    }

    private void EconText_Clicked(object sender, PointerEventData args) {

        GameManager.Codex.NavigateToLoud("infrastructure");
    }

    private void TaxText_Clicked(object sender, PointerEventData args) {

        GameManager.Codex.NavigateToLoud("tax");
    }

    // =====================================================================

    #region Setters
    // =====================================================================

    /// <summary>
    /// Set the <see cref="Views.StarSystemView"/> rendered on this panel.
    /// </summary>
    /// <param name="starSystem"><see cref="Views.StarSystemView"/> to set.</param>
    public void Set(StarSystemView starSystem) {

        StarSystem = starSystem;

        RulerPortrait.Set(starSystem.CurrentRuler);

        // Update ColonyImage/ColonyOverlayImage sprites.
        int colonyImageVersionCount = 2;
        // Picks one of two colony artworks from the system ID: for a non-negative ID, ID % 2 + 1
        // is 1 or 2, padded by D2, so ID 7 gives 7 % 2 + 1 = 2 and loads colony02 with overlay
        // colony02_mask.
        int colonyImageVersionIndex = StarSystem.ID % colonyImageVersionCount + 1;
        ColonyImage.sprite = MainManager.ResourceManager.GetImage("colony" + colonyImageVersionIndex.ToString("D2"));
        ColonyOverlayImage.sprite = MainManager.ResourceManager.GetImage("colony" + colonyImageVersionIndex.ToString("D2") + "_mask");

        // Set colony overlay image color.
        var ruler = StarSystem.RulingHouse;
        // With no ruling house the overlay is mid grey; otherwise it takes the house flag's
        // primary colour brightened by 0.5.
        if (ruler == null) {
            ColonyOverlayImage.color = new Color(.5f, .5f, .5f);
        }
        else {
            ColonyOverlayImage.color = ruler.Flag.PrimaryColor.ToColor().Brighten(.5f);
        }

        // Refreshes the texts right away so the card matches the newly bound system.
        UpdateContents();
    }

    #endregion
}
