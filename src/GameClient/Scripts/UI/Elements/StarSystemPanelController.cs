/*
 * Builds and refreshes a fixed panel for one star system, showing a summary, contextual actions,
 * sub-panel buttons, a list of military power projection and the effective tax rate. Awake builds
 * the child objects and layout, InitializeStarSystemPanelController wires them to the game
 * manager, and SetStarSystem binds a system and calls UpdateContents, so that call order matters.
 * UpdateContents collects projection rows from the system's own league, faction and ruling house
 * and from nearby leagues, factions and systems. It then sorts the rows by current strength and
 * reloads the list, which reads them back through the IListViewController methods. List rows are
 * ProjectionItem objects taken from and returned to a global object pool.
 */
using Telmetra.StarDynasties.Engine.Experiences;
using Telmetra.StarDynasties.Engine.FormatProviders;
using Telmetra.StarDynasties.Engine.Helpers;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Politics;
using Telmetra.StarDynasties.Engine.Simulation.Events;
using Telmetra.StarDynasties.Engine.Simulation.Interfaces;
using Telmetra.StarDynasties.Engine.Starmap;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.FrontEnd.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using TMPro;

/// <summary>
/// Acts as its own list data source: ProjectionListControl calls back into the IListViewController
/// members below to size, create, fill and destroy rows.
/// </summary>
internal class StarSystemPanelController : FixedEntityPanel, IListViewController
{
    private StarSystemSummaryController SummaryController;
    private GameObject AreasRest;
    private EntitySubPanelListController SubPanelButtonListView;
    private ListViewController ProjectionListControl;
    private TooltipController TooltipController;
    private TextRenderer MilitaryTitle;
    private TextRenderer EffectiveTaxText;
    /// <summary>
    /// Replaced by a new list on every populated refresh; the list view reads it by index through
    /// GetNumItems and UpdateCell.
    /// </summary>
    private List <ProjectionItemData> ProjectionList;
    private ContextualActionsControl ContextualActions;
    /// <summary>
    /// Height works out to 170 pixels for the summary block.
    /// </summary>
    private static readonly Vector2 SummarySize = new Vector2(320, 50 + 40 + 80);
    /// <summary>
    /// Height is 218 plus the minimum H2 text height plus 8, so it tracks the font configuration
    /// rather than being a fixed number.
    /// </summary>
    private static readonly Vector2 AreasAndRestSize = new Vector2(320, 218 + TextRenderer.FontConfigMap[TextType.H2].MinimumPixelHeight + 8);
    /// <summary>
    /// Compact size of 320 by 86, used when the system is not both colonized and populated and only
    /// the summary is shown.
    /// </summary>
    private static readonly Vector2 SizeSmall = new Vector2(320, 50 + 36);

    public StarSystemView StarSystem { get; private set; }

    /// <summary>
    /// One projection row: the ruler shown on the card, the target system's owner passed to the
    /// card as the second character, current and maximum fleet strength, and the tooltip text for
    /// the numbers.
    /// </summary>
    private class ProjectionItemData
    {
        public CharacterView Ruler;
        public CharacterView TargetSystemOwner;
        public FleetStrength Strength;
        public FleetStrength MaxStrength;
        public LazyText TooltipText;
    }

    protected override void Awake()
    {
        base.Awake();

        // Starts at the populated height without the extra 40 pixels for states; UpdateContents
        // resizes it for each system.
        UIFactory.SetSize(gameObject, new Vector2(320, StarSystemPanelController.SummarySize.y + StarSystemPanelController.AreasAndRestSize.y));
        name = "Star System Panel (Uninitialized)";

        SummaryController = UIFactory.CreateWithComponent <StarSystemSummaryController>(gameObject);
        ContextualActions = UIFactory.CreateWithComponent<ContextualActionsControl>(gameObject);
        // ignoreLayout keeps the actions out of the parent's layout so they overlay the panel
        // instead of taking a slot in it.
        ContextualActions.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
        UIFactory.SetPositionFromTopLeft(ContextualActions.gameObject, 2, -2, -1, -1);

        AreasRest = UIFactory.CreateEmpty("Areas & Rest", gameObject);
        // Horizontal row with 2 pixels of padding and 4 of spacing: the sub-panel buttons go on
        // the left and the additional data column on the right.
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(AreasRest, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, true, true, true, true, 4);

        SubPanelButtonListView = UIFactory.CreateWithComponent<EntitySubPanelListController>(AreasRest);
        UIFactory.AddLayoutElement(SubPanelButtonListView.gameObject, 0, 0, 115, 0, 0, 1000);

        TooltipController = gameObject.AddComponent<TooltipController>();

        // Parent for the right side additional data
        GameObject additionalData = UIFactory.CreateEmpty("Additional Data", AreasRest);
        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(additionalData, null, TextAnchor.UpperLeft, true, true, true, true, 4);
        additionalData.AddComponent<LayoutElement>();

        // Parent for Projections
        GameObject projection = UIFactory.CreateEmpty("Projection", additionalData);
        projection.AddComponent<LayoutElement>().SetConcise(0, 0, 0, 214, 1000, 0);
        VerticalLayoutGroup projectionLayout = projection.AddComponent<VerticalLayoutGroup>();
        projectionLayout.spacing = 2f;

        MilitaryTitle = UIFactory.CreateWithComponent<TextRenderer>(projection);
        MilitaryTitle.gameObject.AddComponent<LayoutElement>().SetConcise(0, 0, 0, TextRenderer.FontConfigMap[TextType.H4].MinimumPixelHeight, 0, 0);
        MilitaryTitle.InitializeTextRenderer(null, TextType.H4, TextAlignmentOptions.Center, LazyText.Get("Military Power Projection"), TextLinkMode.Inactive);

        ProjectionListControl = ListViewController.Create(projection);
        ProjectionListControl.gameObject.AddComponent<LayoutElement>().SetConcise(0, 0, 0, 000, 0, 1000);

        EffectiveTaxText = TextRenderer.CreateWithinContainer(additionalData, UIFactory._TextBackgroundColor);
        EffectiveTaxText.margin = new Vector4(2, 2, 2, 2);
        EffectiveTaxText.ContainerLayoutElement.SetConcise(0, 0, 0, TextRenderer.FontConfigMap[TextType.H2].MinimumPixelHeight + 4, 0, 00);
    }

    public void InitializeStarSystemPanelController(GameManager gameManager)
    {
        // Runs first because the next calls read the inherited GameManager property rather than
        // the argument.
        InitializeFixedEntityPanel(gameManager);

        SummaryController.InitializeStarSystemSummaryController(GameManager, TextLinkMode.Active, true);
        SubPanelButtonListView.InitializeEntitySubPanelListController(gameManager, this);
        TooltipController.InitializeTooltipController(GameManager);
        // The tooltip goes on the title object, so hovering the heading explains what the two
        // numbers in each row mean.
        TooltipController.SetTooltipText(MilitaryTitle.gameObject, LazyText.Get("This is a list of every ruler and leader that has direct military access to this location, and the size of the military force they can bring to bear." + Environment.NewLine + Environment.NewLine + "The first number shows the current military force.  The second number shows the maximum size that their military force will grow to given their economy."), false);

        // Registers this panel as the list's data source; no rows appear until ReloadData is
        // called in UpdateContents.
        ProjectionListControl.InitializeListViewController(this);

        // Starts with no text; UpdateContents fills it for populated systems.
        EffectiveTaxText.InitializeTextRenderer(gameManager, TextType.H5, TMPro.TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);

        name = "Star System Panel (Initialized)";
    }

    public void SetStarSystem(StarSystemView starSystem)
    {
        // Stored before the child controls are updated because UpdateContents reads StarSystem.
        StarSystem = starSystem;

        SummaryController.SetStarSystem(starSystem);
        SubPanelButtonListView.SetEntityView(StarSystem);
        ContextualActions.InitializeContextualActionsControl(GameManager, StarSystem);

        UpdateContents();

        name = "Star System Panel (" + StarSystem.GetName(true) + ")";
    }

    public override void UpdateContents()
    {
        // With no bound system the whole panel is hidden and nothing else is touched.
        if (StarSystem == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);
        // Refreshed on every update so the actions follow the current state of the system.
        ContextualActions.Refresh();

        // Only colonized and populated systems get the full layout with projection and tax; any
        // other system falls through to the compact summary.
        if (StarSystem.IsColonized && StarSystem.IsPopulated)
        {
            // Example: with at least one state, the height is 170 + 40 + AreasAndRestSize.y; with
            // none, the 40 is dropped.
            UIFactory.SetSize(gameObject, new Vector2(320, StarSystemPanelController.SummarySize.y + (StarSystem.States.Any() ? 40 : 0) + StarSystemPanelController.AreasAndRestSize.y));
            UIFactory.SetPositionInFixedParent(AreasRest, new Rect(0, 0, StarSystemPanelController.AreasAndRestSize.x, StarSystemPanelController.AreasAndRestSize.y));
            // The summary rect starts at AreasAndRestSize.y, so the summary and the areas block
            // are stacked in the fixed parent without overlapping.
            UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0, StarSystemPanelController.AreasAndRestSize.y, StarSystemPanelController.SummarySize.x, StarSystemPanelController.SummarySize.y));

            AreasRest.SetActive(true);

            SubPanelButtonListView.UpdateContents();

            // Forces the layout to be recalculated now, after the sub-panel buttons change,
            // instead of waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(AreasRest.GetComponent<RectTransform>());

            ProjectionList = new List<ProjectionItemData>();

            StarSystemView.PowerProjection strength;

            // The system's own league comes first, but only if it is visible.
            if (StarSystem.League != null && StarSystem.League.IsVisible)
            {
                strength = StarSystem.PowerProjectionOf(StarSystem.League);
                ProjectionList.Add(new ProjectionItemData()
                {
                    Ruler = StarSystem.League.CurrentArchon,
                    TargetSystemOwner = StarSystem.CurrentLeader,
                    Strength = strength.Strength,
                    MaxStrength = strength.MaxStrength,
                    TooltipText = strength.Text
                });
            }

            if (StarSystem.Faction.IsVisible)
            {
                // A master faction inside a league gets no row of its own here; a system with no
                // league lists its faction even if it is a master faction.
                if (StarSystem.League == null || !StarSystem.Faction.IsMasterFaction)
                {
                    strength = StarSystem.PowerProjectionOf(StarSystem.Faction);
                    ProjectionList.Add(new ProjectionItemData()
                    {
                        Ruler = StarSystem.Faction.CurrentLeader,
                        TargetSystemOwner = StarSystem.CurrentLeader,
                        Strength = strength.Strength,
                        MaxStrength = strength.MaxStrength,
                        TooltipText = strength.Text
                    });
                }
            }

            // Capital systems get no row for their ruling house.
            if (!StarSystem.IsCapitalSystem && StarSystem.RulingHouse != null && StarSystem.RulingHouse.IsVisible)
            {
                strength = StarSystem.PowerProjectionOf(StarSystem.RulingHouse);
                ProjectionList.Add(new ProjectionItemData()
                {
                    Ruler = StarSystem.CurrentRuler,
                    TargetSystemOwner = StarSystem.CurrentLeader,
                    Strength = strength.Strength,
                    MaxStrength = strength.MaxStrength,
                    TooltipText = strength.Text
                });
            }

            // The nearby lookup returns a pooled list, which the using block disposes after the
            // loop.
            using (PooledList<LeagueView> pooledLeagueViews = (PooledList<LeagueView>) StarSystem.AppendNearbyLeagues(null))
            {
                for (int i = 0; i < pooledLeagueViews.Count; i++)
                {
                    LeagueView leagueView = pooledLeagueViews[i];

                    // Skips the system's own league, which was already added above.
                    if (leagueView != StarSystem.League && leagueView.IsVisible)
                    {
                        strength = StarSystem.PowerProjectionOf(leagueView);
                        ProjectionList.Add(new ProjectionItemData()
                        {
                            Ruler = leagueView.CurrentArchon,
                            TargetSystemOwner = StarSystem.CurrentLeader,
                            Strength = strength.Strength,
                            MaxStrength = strength.MaxStrength,
                            TooltipText = strength.Text
                        });
                    }
                }
            }

            using (PooledList<FactionView> pooledFactionViews = (PooledList<FactionView>) StarSystem.AppendNearbyFactions(null))
            {
                for (int i = 0; i < pooledFactionViews.Count; i++)
                {
                    FactionView factionView = pooledFactionViews[i];

                    // Master factions and the system's own faction are left out, matching the
                    // rules applied to the system's own faction.
                    if (!factionView.IsMasterFaction && factionView != StarSystem.Faction && factionView.IsVisible)
                    {
                        strength = StarSystem.PowerProjectionOf(factionView);
                        ProjectionList.Add(new ProjectionItemData()
                        {
                            Ruler = factionView.CurrentLeader,
                            TargetSystemOwner = StarSystem.CurrentLeader,
                            Strength = strength.Strength,
                            MaxStrength = strength.MaxStrength,
                            TooltipText = strength.Text
                        });
                    }
                }
            }

            using (PooledList<StarSystemView> pooledStarSystemViews = (PooledList<StarSystemView>) StarSystem.AppendNearbySystems(null))
            {
                for (int i = 0; i < pooledStarSystemViews.Count; i++)
                {
                    StarSystemView starSystemView = pooledStarSystemViews[i];

                    // Only populated, non-capital nearby systems with a visible ruling house
                    // count. The target here is StarSystem.CurrentRuler, whereas every other row
                    // uses CurrentLeader.
                    if (starSystemView.IsPopulated && !starSystemView.IsCapitalSystem && starSystemView.RulingHouse != null && starSystemView.RulingHouse.IsVisible)
                    {
                        strength = StarSystem.PowerProjectionOf(starSystemView.RulingHouse);
                        ProjectionList.Add(new ProjectionItemData()
                        {
                            Ruler = starSystemView.CurrentRuler,
                            TargetSystemOwner = StarSystem.CurrentRuler,
                            Strength = strength.Strength,
                            MaxStrength = strength.MaxStrength,
                            TooltipText = strength.Text
                        });
                    }
                }
            }

            // Sorts by current strength in descending order, e.g. strengths 5, 12 and 8 become 12,
            // 8, 5. Ties return 0, and List.Sort is not stable, so tied rows may appear in any
            // order.
            ProjectionList.Sort((ProjectionItemData d1, ProjectionItemData d2) =>
            {
                if (d1.Strength > d2.Strength)
                    return -1;

                if (d2.Strength > d1.Strength)
                    return 1;

                return 0;
            });

            // Makes the list view query GetNumItems and UpdateCell against the new ProjectionList.
            ProjectionListControl.ReloadData();

            // The rate is scaled to a percentage and rounded with Math.Round's default banker's
            // rounding: 0.125 gives 12.5, which becomes 12%, while 0.175 becomes 18%.
            EffectiveTaxText.SetText(LazyText.Get(new SimpleTextElement("Effective Tax Rate", LazyText.Get("This is the tax that the ruler of this system pays to their master (if any)." + Environment.NewLine + Environment.NewLine + "Note that rulers in vassal factions will pay a tax to their leader that will contain an indirect tax to the league's archon.")), ": <v>" + (int)Math.Round(StarSystem.EffectiveTaxRate * 100) + "%</v>"));
        }
        else
        {
            // The projection list is not rebuilt on this path, so the hidden list keeps its
            // previous rows.
            AreasRest.SetActive(false);

            UIFactory.SetSize(gameObject, new Vector2(SizeSmall.x, SizeSmall.y));
            UIFactory.SetPositionInFixedParent(SummaryController.gameObject, new Rect(0, 0, SizeSmall.x, SizeSmall.y));
        }
    }

    #region IListViewController Members

    public int GetNumItems()
    {
        return ProjectionList.Count;
    }

    public Vector2 GetCellSize()
    {
        // CellSize is 174 by 68, so each cell is 174 by 66.
        return new Vector2(ProjectionItem.CellSize.x, ProjectionItem.CellSize.y - 2);
    }

    public string GetCellType(int index)
    {
        // Every row uses the same cell type.
        return "Default";
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Rows come from the global pool and go back to it in DestroyCell, so one object can serve
        // different rows over time.
        return MainManager.GlobalObjectPool.Get<ProjectionItem>();
    }

    /// <summary>
    /// The cell is fully reinitialized from the row data each time, because pooled rows keep
    /// nothing from earlier use.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as ProjectionItem).InitializeProjectionItem(GameManager, ProjectionList[index]);
    }
    
    public void DestroyCell(ExtendedBehaviour cell)
    {
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    #endregion

    private class ProjectionItem : PooledBehaviour
    {
        private static readonly Vector2 CardSize = new Vector2(88, 64);
        private static readonly Vector2 LabelSize = new Vector2(80, CardSize.y);
        private const float Margin = 2;
        private const float Spacing = 2;
        /// <summary>
        /// Width is 2 + 88 + 2 + 80 + 2 = 174 and height is 2 + 64 + 2 = 68.
        /// </summary>
        internal static readonly Vector2 CellSize = new Vector2(Margin + CardSize.x + Spacing + LabelSize.x + Spacing, Margin + CardSize.y + Spacing);
        private static readonly Rect CardRect = new Rect(Margin, Margin, CardSize.x, CardSize.y);
        /// <summary>
        /// The label sits right of the card, starting at x = 2 + 88 + 2 = 92 and matching the
        /// card's height.
        /// </summary>
        private static readonly Rect LabelRect = new Rect(CardRect.xMax + Spacing, Margin, LabelSize.x, LabelSize.y);

        private CharacterCardController Card;
        private TextRenderer Label;
        private TooltipController TooltipController;

        private void Awake()
        {
            name = "Military Projection Row (Uninitialized)";

            // Ensures a RectTransform exists before the size is set, since UI sizing needs one.
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            UIFactory.SetSize(gameObject, CellSize.x, CellSize.y);

            Card = UIFactory.CreateWithComponent<CharacterCardController>(gameObject);
            UIFactory.SetPositionInFixedParent(Card.gameObject, CardRect);

            Label = UIFactory.CreateWithComponent<TextRenderer>(gameObject);
            UIFactory.SetPositionInFixedParent(Label.gameObject, LabelRect);

            TooltipController = gameObject.AddComponent<TooltipController>();
        }

        public void InitializeProjectionItem(GameManager gameManager, ProjectionItemData itemData)
        {
            // Reinitialized on every use because this object may be a recycled row.
            Card.InitializeCharacterCardController(gameManager, true, true, true, true);
            Card.SetCharacter(itemData.Ruler, itemData.TargetSystemOwner);
            // Shows current strength, then maximum strength, e.g. "12 / 20", with each value
            // wrapped in v tags.
            Label.InitializeTextRenderer(gameManager, TextType.H3, TextAlignmentOptions.Center, LazyText.Get("<v>" + itemData.Strength + "</v> / <v>" + itemData.MaxStrength + "</v>"), TextLinkMode.Inactive);
            TooltipController.InitializeTooltipController(gameManager);
            TooltipController.SetTooltipText(Label.gameObject, itemData.TooltipText, false);

            // The object name falls back to "NULL ruler" when the row has no ruler.
            name = "Military Projection Row (" + (itemData.Ruler == null ? "NULL ruler" : itemData.Ruler.ToString()) + ")";
        }

        /// <summary>
        /// Nothing is reset on release; InitializeProjectionItem overwrites the card, label and
        /// tooltip on each reuse.
        /// </summary>
        public override void OnPoolRelease()
        { }
    }
}
