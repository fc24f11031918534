/*
 * Shows a pooled tooltip for a star system with a summary block, an optional military power
 * projection grid and optional help lines. Awake builds a vertical stack at width 240 whose height
 * follows its content. InitializeStarSystemTooltipController must run before SetStarSystem, which
 * uses the stored game manager for the cards and the help toggle. SetStarSystem gathers one entry
 * per visible league or faction projecting power on a populated colony and sorts them strongest
 * first. It lays out each entry as a pooled character card beside a strength figure, and the cards
 * are released back to the pool on each rebuild and on destroy.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class StarSystemTooltipController : PooledBehaviour {

    // =====================================================================
    #region Inspector Fields
    // =====================================================================

    GameManager GameManager;

    /// <summary>
    /// The <see cref="Views.StarSystemView"/> rendered.
    /// </summary>
    private StarSystemView StarSystem;

    /// <summary>
    /// <see cref="StarSystemSummaryController"/> linked to this tooltip.
    /// </summary>
    private StarSystemSummaryController StarSystemSummary;

    /// <summary>
    /// The <see cref="GameObject"/> containing power projection <see cref="CharacterCardController"/> elements.
    /// </summary>
    private GameObject PowerProjectionSection;

    /// <summary>
    /// The <see cref="GameObject"/> containing power projection <see cref="CharacterCardController"/> elements.
    /// </summary>
    private GameObject PowerProjectionGrid;

    /// <summary>
    /// List to release to pool for power projection <see cref="CharacterCardController"/> elements.
    /// </summary>
    private List<CharacterCardController> PowerProjectionCardList;

    /// <summary>
    /// The <see cref="TextRenderer"/> containing helpful tips for this <see cref="Views.StarSystemView"/>'s panel.
    /// </summary>
    private TextRenderer HelpText;

    #endregion
    // =====================================================================

    private void Awake() {

        name = "Star System Tooltip";

        gameObject.AddComponent<RectTransform>();
        UIFactory.SetSize(gameObject, 240f, -1f);
        UIFactory.AddTooltipBackground(gameObject);
        UIFactory.AddBorder(gameObject);
        // Width is left alone while height follows the preferred size of the stack, so the tooltip
        // grows with the number of projection rows and shrinks when sections are hidden.
        UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject,
                    padding: new RectOffset(2, 2, 2, 2), childAlignment: TextAnchor.UpperLeft,
                    childControlWidth: true, childControlHeight: true,
                    childForceExpandWidth: true, childForceExpandHeight: true);

        // Star System Summary.
        StarSystemSummary = UIFactory.CreateWithComponent<StarSystemSummaryController>(gameObject);

        // Create Power Projection section and grid.
        PowerProjectionSection = UIFactory.CreateEmpty("Power Projection", gameObject);
        // Top padding of 4 separates the section from the summary above it.
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(PowerProjectionSection,
            padding: new RectOffset(2, 2, 4, 2), childAlignment: TextAnchor.UpperLeft,
            childControlWidth: true, childControlHeight: true,
            childForceExpandWidth: true, childForceExpandHeight: true);
        var powerProjectionHeaderText = UIFactory.CreateWithComponent<TextRenderer>(PowerProjectionSection);
        // The header gets a null game manager and inactive links, and is never changed after
        // Awake.
        powerProjectionHeaderText.InitializeTextRenderer(null, TextType.Dialogue, TextAlignmentOptions.Center, LazyText.Get("Military Power Projection"), TextLinkMode.Inactive);
        PowerProjectionGrid = UIFactory.CreateEmpty("Power Projection Grid", PowerProjectionSection);
        // Two fixed columns, so projection cells fill left to right, two per row.
        ScalingGridLayoutGroup.Add(PowerProjectionGrid, UnityEngine.UI.GridLayoutGroup.Constraint.FixedColumnCount, 2, new Vector2(4f, 2f), 2.6f);

        // Help text.
        HelpText = TextRenderer.CreateWithinContainer(gameObject);
        // Reserves 3.25 times the tooltip font's minimum pixel height, room for the three help
        // lines anchored bottom left.
        HelpText.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Tooltip].MinimumPixelHeight * 3.25f);
        HelpText.margin = new Vector4(2f, 0f, 0f, 0f);
        // The help text is fixed here; SetStarSystem only toggles whether it is shown.
        HelpText.InitializeTextRenderer(null, TextType.TooltipLight, TextAlignmentOptions.BottomLeft, LazyText.Get().AppendInColor(UIFactory._TextLinkColor,
            "Left or Right Click to focus on this star system", Environment.NewLine, "Middle Click to move to it", Environment.NewLine, "Double Click to focus on its ruler"), TextLinkMode.Inactive);
    }

    /// <summary>
    /// Destroy this <see cref="PooledBehaviour"/>.
    /// </summary>
    public override void OnDestroy() {

        // Returns any projection cards to the global pool before the base class tears this
        // behaviour down.
        ReleasePowerProjectCards();

        base.OnDestroy();
    }

    // =====================================================================

    #region Initializers
    // =====================================================================

    /// <summary>
    /// Initialize the controller.
    /// </summary>
    /// <param name="gameManager">The <see cref="GameManager"/> instance.</param>
    public void InitializeStarSystemTooltipController(GameManager gameManager) {

        // Stored for SetStarSystem, which passes it to each card and reads ShowHelpTooltips from
        // it.
        GameManager = gameManager;

        StarSystemSummary.InitializeStarSystemSummaryController(gameManager, TextLinkMode.Inactive, false);
    }

    #endregion
    // =====================================================================

    /// <summary>
    /// Set the <see cref="Views.StarSystemView"/> rendered on this panel.
    /// </summary>
    /// <param name="starSystem"><see cref="Views.StarSystemView"/> to set.</param>
    public void SetStarSystem(StarSystemView starSystem) {

        // Set StarSystem
        StarSystem = starSystem;
        name = "Star System Tooltip (" + StarSystem.GetName() + ")";

        StarSystemSummary.SetStarSystem(StarSystem);

        // Power Projection.
        if (starSystem.IsColonized && starSystem.IsPopulated) {
            // Only colonised, populated systems show projections; any other system hides the whole
            // section.
            PowerProjectionSection.SetActive(true);
            // Previous cards go back to the pool before the cells holding them are destroyed, and
            // a fresh list then tracks only the cards made for this system.
            ReleasePowerProjectCards();
            PowerProjectionGrid.DestroyAllChildren();
            PowerProjectionCardList = new List<CharacterCardController>();

            // Sort values into list for easier array manipulation.
            StarSystemView.PowerProjection powerProjection;
            // Entries are collected first and rendered after sorting, because the grid places
            // cells in the order they are created.
            var projectionItemDataList = new List<ProjectionItemData>();

            // Append Leagues first.
            if (StarSystem.League != null && StarSystem.League.IsVisible) {
                // The system's own league comes first when visible, projected by its current
                // archon against the system's current leader.
                powerProjection = StarSystem.PowerProjectionOf(StarSystem.League);
                projectionItemDataList.Add(new ProjectionItemData() {
                    Ruler = StarSystem.League.CurrentArchon,
                    TargetSystemOwner = StarSystem.CurrentLeader,
                    Strength = powerProjection.Strength,
                    MaxStrength = powerProjection.MaxStrength,
                    TooltipText = powerProjection.Text
                });
            }
            // Own faction, unless it is a master faction within a league.
            if (StarSystem.Faction.IsVisible) {
                // The own faction is added when there is no league or when it is not a master
                // faction; a master faction inside a league is left out.
                if (StarSystem.League == null || !StarSystem.Faction.IsMasterFaction) {
                    powerProjection = StarSystem.PowerProjectionOf(StarSystem.Faction);
                    projectionItemDataList.Add(new ProjectionItemData() {
                        Ruler = StarSystem.Faction.CurrentLeader,
                        TargetSystemOwner = StarSystem.CurrentLeader,
                        Strength = powerProjection.Strength,
                        MaxStrength = powerProjection.MaxStrength,
                        TooltipText = powerProjection.Text
                    });
                }
            }
            // League within nearby range.
            using (PooledList<LeagueView> leagueList = StarSystem.AppendNearbyLeagues()) {
                // The pooled list is disposed when the using block ends; the system's own league,
                // already handled above, and hidden leagues are skipped.
                for (int i = 0; i < leagueList.Count; i++) {
                    var league = leagueList[i];
                    if (league != StarSystem.League && league.IsVisible) {
                        powerProjection = StarSystem.PowerProjectionOf(league);
                        projectionItemDataList.Add(new ProjectionItemData() {
                            Ruler = league.CurrentArchon,
                            TargetSystemOwner = StarSystem.CurrentLeader,
                            Strength = powerProjection.Strength,
                            MaxStrength = powerProjection.MaxStrength,
                            TooltipText = powerProjection.Text
                        });
                    }
                }
            }
            // Non-master factions within nearby range.
            using (PooledList<FactionView> factionList = StarSystem.AppendNearbyFactions()) {
                for (int i = 0; i < factionList.Count; i++) {
                    var faction = factionList[i];
                    // Master factions, the system's own faction and hidden factions are skipped.
                    if (!faction.IsMasterFaction && faction != StarSystem.Faction && faction.IsVisible) {
                        powerProjection = StarSystem.PowerProjectionOf(faction);
                        projectionItemDataList.Add(new ProjectionItemData() {
                            Ruler = faction.CurrentLeader,
                            TargetSystemOwner = StarSystem.CurrentLeader,
                            Strength = powerProjection.Strength,
                            MaxStrength = powerProjection.MaxStrength,
                            TooltipText = powerProjection.Text
                        });
                    }
                }
            }

            // Sort the list and add the power projections.
            projectionItemDataList.Sort((ProjectionItemData d1, ProjectionItemData d2) => {
                // Compares FleetStrength with > in both directions to give descending order, e.g.
                // 30 before 20 before 10; equal strengths return 0, and since List.Sort is
                // unstable, ties may not keep their insertion order.
                if (d1.Strength > d2.Strength) {
                    return -1;
                }
                else if (d2.Strength > d1.Strength) {
                    return 1;
                }
                return 0;
            });
            foreach (var projection in projectionItemDataList) {
                // Each sorted entry becomes one grid cell, strongest first.
                AddPowerProjection(projection);
            }
        }
        else {
            // Hiding the section leaves its previous cards and cells in place until a later
            // populated system rebuilds them.
            PowerProjectionSection.SetActive(false);
        }

        // Click help text.
        HelpText.ContainerObject.SetActive(GameManager.ShowHelpTooltips && StarSystem.IsPopulated && StarSystem.CurrentRuler != null && StarSystem.CurrentRuler.IsVisible);
    }

    /// <summary>
    /// Release <see cref="CharacterCardController"/> entries created by <see cref="AddPowerProjection"/>.
    /// </summary>
    private void ReleasePowerProjectCards() {

        // Null until the first rebuild. The list is not cleared here; SetStarSystem assigns a new
        // list right after calling this.
        if (PowerProjectionCardList != null) {
            foreach (var child in PowerProjectionCardList) {
                MainManager.GlobalObjectPool.Release(child);
            }
        }
    }

    /// <summary>
    /// A datatype to sort <see cref="Views.StarSystemView.PowerProjection"/> list before adding them.
    /// </summary>
    private class ProjectionItemData {

        /// <summary>
        /// One projection captured as plain data so entries can be sorted before any UI is created;
        /// Ruler projects the power and TargetSystemOwner is the system's current leader.
        /// </summary>
        public CharacterView Ruler;
        public CharacterView TargetSystemOwner;
        public FleetStrength Strength;
        public FleetStrength MaxStrength;
        public LazyText TooltipText;
    }

    private void AddPowerProjection(ProjectionItemData powerProjection) {

        // Each cell is a horizontal row inside the grid: pooled character card on the left,
        // strength text on the right.
        var cell = UIFactory.CreateEmpty("Power Projection Cell", PowerProjectionGrid);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(cell,
            padding: new RectOffset(2, 2, 2, 2), childAlignment: TextAnchor.UpperLeft,
            childControlWidth: true, childControlHeight: true,
            childForceExpandWidth: true, childForceExpandHeight: true);
        // The card comes from the pool parented to the cell and is recorded so it can be released
        // later; the cell itself is a plain object destroyed on the next rebuild.
        var characterCard = MainManager.GlobalObjectPool.Get<CharacterCardController>(cell);
        characterCard.InitializeCharacterCardController(GameManager, true, true, true, true);
        characterCard.LayoutElement.SetConcise(0f, 0f, preferredWidth: 77f);
        PowerProjectionCardList.Add(characterCard);
        characterCard.SetCharacter(powerProjection.Ruler, powerProjection.TargetSystemOwner, null);
        var strengthText = TextRenderer.CreateWithinContainer(cell, UIFactory._TextBackgroundColor);
        strengthText.ContainerLayoutElement.SetConcise(0f, 0f, 75f, 0f, 0f, 100f);
        // Shows current and maximum strength via each FleetStrength's string form, reading like 12
        // / 40.
        strengthText.InitializeTextRenderer(GameManager, TextType.TooltipLight, TextAlignmentOptions.Center, LazyText.Get(string.Concat(powerProjection.Strength, " / ", powerProjection.MaxStrength)), TextLinkMode.Inactive);
    }
}
