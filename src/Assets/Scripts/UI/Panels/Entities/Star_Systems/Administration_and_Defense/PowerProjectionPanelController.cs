/*
 * Shows the fleet strength that visible leagues, factions and ruling houses project onto one star
 * system, as a two-column grid of cards, with an optional text block of the ruling house's colony
 * military figures. InitializePowerProjectionPanelController must run before Set, because it fixes
 * the card size from the given width. Set refills a list of pooled PowerProjectionItem records
 * through PopulateList and derives the panel height from the row count. It then reuses, creates or
 * hides PowerProjectionControl children so that each record has one visible card. Every record
 * carries the same StrengthRange, so strength bars on different cards are scaled against one
 * common maximum and can be compared.
 */
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Memory;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

internal class PowerProjectionPanelController : ExtendedBehaviour {
    /// <summary>
    /// Both the card width and each card's row and column index derive from this column count.
    /// </summary>
    private const int MaxCols = 2;

    /// <summary>
    /// X and z are subtracted from the width as side margins, while y and w are added to the
    /// height; only w is nonzero, which adds 10 units of height.
    /// </summary>
    private static readonly        Vector4                   Margin = new Vector4(0f, 0f, 0f, 10f);
    /// <summary>
    /// X is the gap between columns and y the gap between rows; y is also cut from the bottom of
    /// the military text block.
    /// </summary>
    private static readonly        Vector2                   Spacing = new Vector2(8f, 8f);

    /// <summary>
    /// The width is fixed at initialization and the height stays 0 until Set computes it; callers
    /// read this to size the hosting container.
    /// </summary>
    public Vector2 Size { get; private set; }

    private bool ShowColonyMilitaryData;

    private TextRenderer MilitaryData;

    private GameManager GameManager;

    /// <summary>
    /// Holds pooled items, which are disposed back to the pool before every refill.
    /// </summary>
    private readonly List<PowerProjectionItem> DataList = new List<PowerProjectionItem>();

    /// <summary>
    /// Only ever grows: controls beyond the current item count are hidden rather than destroyed, so
    /// later calls can reuse them.
    /// </summary>
    private readonly List<PowerProjectionControl> ControlList = new List<PowerProjectionControl>();

    private Vector2 CardSize;

    private void Awake() {
        name = "Power Projection Panel";

        gameObject.GetAddComponent<RectTransform>();

        // Created hidden; Set decides each time whether the military text is shown.
        MilitaryData = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
        MilitaryData.ContainerObject.SetActive(false);
    }

    /// <summary>
    /// A pooled record pairing an entity with its projection onto the current system, plus the
    /// shared StrengthRange used to scale bars.
    /// </summary>
    private class PowerProjectionItem : DisposablePooledObject {

        public EntityView Entity { get; private set; }

        public StarSystemView.PowerProjection Projection { get; private set; }

        public static PowerProjectionItem Get(EntityView entity, StarSystemView.PowerProjection projection) {
            var result = Get(() => new PowerProjectionItem(), 128);

            result.Entity     = entity;
            result.Projection = projection;

            return result;
        }

        /// <summary>
        /// Clears the references so that an item waiting in the pool holds no views from an earlier
        /// system.
        /// </summary>
        protected override void OnRelease() {
            base.OnRelease();

            Entity     = null;
            Projection = null;
        }

        /// <summary>
        /// Written by PopulateList as the largest total among all items' current and maximum
        /// strength, and used by PowerProjectionControl.Set as the divisor for bar heights.
        /// </summary>
        public float StrengthRange;

    }

/// <summary>
/// Reinitializes controls left from an earlier Set with the new GameManager; controls created later
/// are initialized inside Set instead.
/// </summary>
public void InitializePowerProjectionPanelController(GameManager gameManager, float width, bool showColonyMilitaryData = false) {
        GameManager = gameManager;

        ShowColonyMilitaryData = showColonyMilitaryData;

        // The text renderer is only initialized when colony data will be shown, because otherwise
        // it stays hidden.
        if (ShowColonyMilitaryData) {
            MilitaryData.InitializeTextRenderer(gameManager, TextType.Normal, TextAlignmentOptions.Left, null, TextLinkMode.TooltipOnly);
            MilitaryData.margin = new Vector4(8f, 8f, 8f, 8f);
        }

        for (var i = 0; i < ControlList.Count; ++i) {
            ControlList[i].InitializePowerProjectionControl(GameManager);
        }

        var refSize = PowerProjectionControl.RefRect;

        // Splits the width, minus the side margins and one column gap, evenly between the columns;
        // for example, a width of 400 gives (400 - 0 - 0 - 8) / 2 = 196.
        var cardWidth = (width - Margin.x - Margin.z - (MaxCols - 1) * Spacing.x) / MaxCols;
        // Keeps the reference aspect ratio of PowerProjectionControl.RefRect, so the card height
        // scales with the width.
        var cardHeight = cardWidth * (refSize.height / refSize.width);

        CardSize = new Vector2(cardWidth, cardHeight);

        Size = new Vector2(width, 0f);
    }

    /// <summary>
    /// For an uncolonized or unpopulated system, the panel collapses to zero size and every child
    /// is hidden.
    /// </summary>
    public void Set(StarSystemView starSystem, bool showRulers) {
        if (!starSystem.IsColonized || !starSystem.IsPopulated) {
            Size = new Vector2(0f, 0f);
            MilitaryData.ContainerObject.SetActive(false);

            for (var i = 0; i < ControlList.Count; ++i) {
                ControlList[i].gameObject.SetActive(false);
            }
        } else {
            var militaryDataHeight = 0f;

            // The military block needs a ruling house and takes a fixed 96 units of height above
            // the card grid.
            if (ShowColonyMilitaryData && (starSystem.RulingHouse != null)) {
                MilitaryData.ContainerObject.SetActive(true);
                militaryDataHeight = 96f;

                var troopSize          = new SimpleTextElement("Colony Fleet Size",         LazyText.Get("Base strength of the military forces at ", starSystem, ", before applying any modifiers of ",          starSystem.RulingHouse));
                var maximumSupported   = new SimpleTextElement("Maximum Supported",         LazyText.Get("Maximum base strength of the military forces at ", starSystem, Environment.NewLine + Environment.NewLine + "The current size can exceed this value, but in that case it will gradually shrink as the colony is unable to maintain the surplus"));
                var changeNextTurn     = new SimpleTextElement("Change Next Turn",          LazyText.Get("Amount by which the Colony Fleet Size will change next turn" + Environment.NewLine + Environment.NewLine + "Fleet size growth slows down as it approaches the maximum supported"));
                var productionRatioText = new SimpleTextElement("Production Ratios",         LazyText.Get("This is the ratio of vessel types that this colony produces, which determines the fleet composition"));

                // Each line is a label that carries its own tooltip, followed by a value indented
                // to a common column so the values line up.
                var milText = LazyText.Get(troopSize, ": <indent=44em>", starSystem.RulingHouse.MilitaryStrength.AsNonDefaultText(), "</indent>");
                milText.Append(Environment.NewLine, maximumSupported, ": <indent=44em>", starSystem.RulingHouse.MaxMilitaryStrength.AsNonDefaultText(), "</indent>");
                milText.Append(Environment.NewLine, changeNextTurn, ": <indent=44em>", starSystem.RulingHouse.MilitaryIncreaseNextTick.AsNonDefaultText(true, 2), "</indent>");
                milText.Append(Environment.NewLine, productionRatioText, ": <indent=44em>");
                // Ratio components are multiplied by 10 to show percentages; for example, B = 3.5
                // is shown as 35%. The order is bomber, interceptor, frigate.
                milText.AppendNeutral(starSystem.ProductionRatio.B * 10f, 0, "%").Append(FleetStrength.BomberElement, " ")
                       .AppendNeutral(starSystem.ProductionRatio.I * 10f, 0, "%").Append(FleetStrength.InterceptorElement, " ")
                       .AppendNeutral(starSystem.ProductionRatio.F * 10f, 0, "%").Append(FleetStrength.FrigateElement, "</indent>");

                MilitaryData.SetText(milText);
            } else {
                MilitaryData.ContainerObject.SetActive(false);
            }

            PopulateList(starSystem, showRulers);

            // This is a ceiling division: for 5 items, 5 / 2 = 2 plus 1 for the remainder gives 3
            // rows. For 3 items there are 2 rows, so the height is 0 + 10 + 8 + 2 × card height +
            // the military height.
            var rows = (DataList.Count / MaxCols) + ((DataList.Count % MaxCols) == 0 ? 0 : 1);
            Size = new Vector2(Size.x, Margin.y + Margin.w + ((rows - 1) * Spacing.y) + rows * CardSize.y + militaryDataHeight);

            // The military block sits at y 0, spans the width between the side margins, and is one
            // row gap shorter than its reserved height.
            UIFactory.SetPositionInFixedParent(MilitaryData.ContainerObject, new Rect(Margin.x, 0, Size.x - Margin.x - Margin.z, militaryDataHeight - Spacing.y));

            for (var i = 0; i < DataList.Count; ++i) {
                var r = i / MaxCols;
                var c = i % MaxCols;

                // Controls are created on demand the first time a Set needs more cards than any
                // earlier call did.
                if (ControlList.Count <= i) {
                    ControlList.Add(UIFactory.CreateWithComponent<PowerProjectionControl>(gameObject));
                    ControlList[i].InitializePowerProjectionControl(GameManager);
                } else {
                    ControlList[i].gameObject.SetActive(true);
                }

                // X steps by column and y is measured down from Size.y by row, so item 0 sits at
                // the top left. For example, item 3 lands in row 1, column 1.
                UIFactory.SetPositionInFixedParent(ControlList[i].gameObject, new Rect(Margin.x + c * (CardSize.x + Spacing.x), Size.y - Margin.y - CardSize.y - r * (CardSize.y + Spacing.y), CardSize.x, CardSize.y));
                ControlList[i].Set(DataList[i]);
            }

            // Hides controls left over from an earlier Set that showed more items.
            for (var i = DataList.Count; i < ControlList.Count; ++i) {
                ControlList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Items are added in this order: the system's league, its own faction, its ruling house,
    /// nearby leagues, nearby factions, and the ruling houses of nearby systems. Each entry must be
    /// visible and have a current leader, archon or head. Rulers are only included when showRulers
    /// is true, and rulers of capital systems are skipped.
    /// </summary>
    private void PopulateList(StarSystemView starSystem, bool showRulers) {
        DataList.DisposeContentsAndClear();

        if ((starSystem.League != null) && starSystem.League.IsVisible && (starSystem.League.CurrentArchon != null)) {
            DataList.Add(PowerProjectionItem.Get(starSystem.League, starSystem.PowerProjectionOf(starSystem.League)));
        }

        // The own faction is shown when the system has no league, or when it is not the master
        // faction.
        if (starSystem.Faction.IsVisible && ((starSystem.League == null) || !starSystem.Faction.IsMasterFaction)) {
            if (starSystem.Faction.CurrentLeader != null) {
                DataList.Add(PowerProjectionItem.Get(starSystem.Faction, starSystem.PowerProjectionOf(starSystem.Faction)));
            }
        }

        if (showRulers && !starSystem.IsCapitalSystem && (starSystem.RulingHouse != null) && starSystem.RulingHouse.IsVisible && (starSystem.RulingHouse.CurrentHead != null)) {
            DataList.Add(PowerProjectionItem.Get(starSystem.RulingHouse, starSystem.PowerProjectionOf(starSystem.RulingHouse)));
        }

        // The using block disposes the list that AppendNearbyLeagues returns once the loop is
        // done.
        using (var nearbyLeagues = starSystem.AppendNearbyLeagues()) {
            for (var i = 0; i < nearbyLeagues.Count; ++i) {
                var league = nearbyLeagues[i];

                if ((league != starSystem.League) && league.IsVisible && (league.CurrentArchon != null)) {
                    DataList.Add(PowerProjectionItem.Get(league, starSystem.PowerProjectionOf(league)));
                }
            }
        }

        using (var nearbyFactions = starSystem.AppendNearbyFactions()) {
            for (var i = 0; i < nearbyFactions.Count; ++i) {
                var faction = nearbyFactions[i];

                // Master factions and the system's own faction are excluded here; the own faction
                // was already considered above.
                if (!faction.IsMasterFaction && (faction != starSystem.Faction) && faction.IsVisible && (faction.CurrentLeader != null)) {
                    DataList.Add(PowerProjectionItem.Get(faction, starSystem.PowerProjectionOf(faction)));
                }
            }
        }

        if (showRulers) {
            using (var nearbySystems = starSystem.AppendNearbySystems()) {
                for (var i = 0; i < nearbySystems.Count; ++i) {
                    var system = nearbySystems[i];

                    if (system.IsPopulated && !system.IsCapitalSystem && (system.RulingHouse != null) && system.RulingHouse.IsVisible && (system.RulingHouse.CurrentHead != null)) {
                        DataList.Add(PowerProjectionItem.Get(system.RulingHouse, starSystem.PowerProjectionOf(system.RulingHouse)));
                    }
                }
            }
        }

        // Sorts strongest first, using the comparison operators of Strength. List.Sort is not
        // stable, so items of equal strength may appear in any order.
        DataList.Sort((d1, d2) => {
            if (d1.Projection.Strength > d2.Projection.Strength) {
                return -1;
            }

            if (d2.Projection.Strength > d1.Projection.Strength) {
                return +1;
            }

            return 0;
        });

        // Starts at 0, so an empty list leaves it at 0. Set only divides by it for bars whose
        // strength is above zero.
        var maxStrength = 0f;

        for (var i = 0; i < DataList.Count; ++i) {
            maxStrength = Math.Max(maxStrength, Math.Max(DataList[i].Projection.Strength.Total, DataList[i].Projection.MaxStrength.Total));
        }

        for (var i = 0; i < DataList.Count; ++i) {
            DataList[i].StrengthRange = maxStrength;
        }
    }

    /// <summary>
    /// A card twice as wide as a character card: the left half holds the entity card, and the right
    /// half holds the icon, the strength label, a transparent tooltip target and a vertical
    /// strength bar at the far edge.
    /// </summary>
    private class PowerProjectionControl : ExtendedBehaviour {

        private static readonly Vector4   LabelMargin        = new Vector4(4f, 2f, 4f, 2f);
        private static readonly Rect      CardRect           = RevisedCharacterCardController.RefRect;
        public static readonly  Rect      RefRect            = new Rect(0f, 0f, CardRect.width * 2, CardRect.height);

        /// <summary>
        /// An 8-unit bar along the right edge that spans the full card height; both fill images are
        /// stretched inside it.
        /// </summary>
        private static readonly Rect      StrengthBarRect = new Rect(RefRect.width - 8f, 0f, 8f, CardRect.height);
        private const           float     IconTopMargin      = 4f;
        private static readonly Vector2   IconSize           = new Vector2(CardRect.height / 3f, CardRect.height / 3f);
        /// <summary>
        /// Centres the icon horizontally in the right half, not counting the bar, and places it
        /// IconTopMargin from the high-y edge; the label fills the space from 0 up to the icon's
        /// yMin.
        /// </summary>
        private static readonly Rect      IconRect           = new Rect(CardRect.width + (CardRect.width - IconSize.x - StrengthBarRect.width) / 2, RefRect.height - IconSize.y - IconTopMargin, IconSize.x, IconSize.y);
        private static readonly Rect      LabelRect          = new Rect(CardRect.width, 0f, CardRect.width - StrengthBarRect.width, IconRect.yMin);

        private static readonly Rect BackRect    = new Rect(16f, 0f, RefRect.width - 16f, RefRect.height);
        /// <summary>
        /// Covers the whole right half, so hovering anywhere beside the entity card shows the
        /// projection tooltip.
        /// </summary>
        private static readonly Rect TooltipRect = new Rect(CardRect.width, 0f, RefRect.width - CardRect.width, RefRect.height);

        private TooltipController TooltipController;

        private EntityCardController Card;

        private TextRenderer Label;

        private Image BackImage;

        private Image TooltipImage;

        private Image MaxStrengthImage;

        private Image StrengthImage;

        /// <summary>
        /// Creation order sets the Unity UI draw order: later siblings draw over earlier ones. This
        /// places the strength fill over the faded maximum fill, and the transparent tooltip image
        /// on top.
        /// </summary>
        private void Awake() {
            name = "Power Projection";

            TooltipController = gameObject.AddComponent<TooltipController>();

            BackImage = UIFactory.CreateWithComponent<Image>("Back", gameObject);
            UIFactory.SetCustomStretch(BackImage.gameObject, RefRect, BackRect);
            BackImage.color = new Color(0f, 0f, 0f, 0.5f);

            var icon = UIFactory.CreateWithComponent<Image>("Icon", gameObject);
            UIFactory.SetCustomStretch(icon.gameObject, RefRect, IconRect);
            icon.sprite = MainManager.ResourceManager.GetImage("icon_military");
            icon.color = ColorLibrary.TextNormal.ToColor();

            Card = UIFactory.CreateWithComponent<EntityCardController>(gameObject);
            UIFactory.SetCustomStretch(Card.gameObject, RefRect, CardRect);

            Label = TextRenderer.CreateWithinContainer(gameObject);
            UIFactory.SetCustomStretch(Label.ContainerObject, RefRect, LabelRect);

            var strengthBar = UIFactory.CreateWithComponent<Image>(gameObject);
            UIFactory.SetCustomStretch(strengthBar.gameObject, RefRect, StrengthBarRect);
            strengthBar.color = new Color(0f, 0f, 0f, 0.5f);

            // The two fill images get no layout here; Set stretches them to new heights on every
            // call.
            MaxStrengthImage = UIFactory.CreateWithComponent<Image>(gameObject);
            MaxStrengthImage.color = ColorLibrary.Positive.ToColor().SetAlpha(0.3f);

            StrengthImage = UIFactory.CreateWithComponent<Image>(gameObject);
            StrengthImage.color = ColorLibrary.Positive.ToColor();

            TooltipImage = UIFactory.CreateWithComponent<Image>("Tooltip", gameObject);
            UIFactory.SetCustomStretch(TooltipImage.gameObject, RefRect, TooltipRect);
            TooltipImage.color = new Color(0f, 0f, 0f, 0f);
       }

        public void InitializePowerProjectionControl(GameManager gameManager) {
            Card.InitializeEntityCardController(gameManager, true, true);

            Label.InitializeTextRenderer(gameManager, TextType.PageSubHeader, TextAlignmentOptions.Center, null, TextLinkMode.Active);
            Label.margin = LabelMargin;

            TooltipController.InitializeTooltipController(gameManager);
        }

        /// <summary>
        /// When the entity's character is not visible, the card falls back to showing the entity
        /// itself.
        /// </summary>
        public void Set(PowerProjectionItem proj) {
            var head = proj.Entity.GetCharacter();

            if (head.IsVisible) {
                Card.Set(head);
            } else {
                Card.Set(proj.Entity);
            }

            // The first line reads "current total / maximum total". Below it come bomber and
            // frigate strengths on one line, then interceptor strength on the next.
            var label = LazyText.Get(proj.Projection.Strength.Total.ToString("n0")).AppendInColor(ColorLibrary.TextDarker, " / ", proj.Projection.MaxStrength.Total.ToString("n0"));
            label.Append(Environment.NewLine);
            label.AppendInColor(FleetStrength.BomberColor, proj.Projection.Strength.Bomber.ToString("n0")).Append(FleetStrength.BomberElement).Append("     ");
            label.AppendInColor(FleetStrength.FrigateColor, proj.Projection.Strength.Frigate.ToString("n0")).Append(FleetStrength.FrigateElement).Append(Environment.NewLine);
            label.AppendInColor(FleetStrength.InterceptorColor, proj.Projection.Strength.Interceptor.ToString("n0")).Append(FleetStrength.InterceptorElement);

            Label.SetText(label);

            TooltipController.SetTooltipText(TooltipImage.gameObject, proj.Projection.Text);

            // Each fill's height is the bar height times total / StrengthRange. For example, with
            // a range of 1000 and a maximum total of 500, the fill covers half the bar, starting
            // from the bar's y.
            if (proj.Projection.MaxStrength > FleetStrength.Zero) {
                UIFactory.SetCustomStretch(MaxStrengthImage.gameObject, RefRect, new Rect(StrengthBarRect.x, StrengthBarRect.y, StrengthBarRect.width, StrengthBarRect.height * proj.Projection.MaxStrength.Total / proj.StrengthRange));
                MaxStrengthImage.gameObject.SetActive(true);
            } else {
                MaxStrengthImage.gameObject.SetActive(false);
            }

            if (proj.Projection.Strength > FleetStrength.Zero) {
                UIFactory.SetCustomStretch(StrengthImage.gameObject, RefRect, new Rect(StrengthBarRect.x, StrengthBarRect.y, StrengthBarRect.width, StrengthBarRect.height * proj.Projection.Strength.Total / proj.StrengthRange));
                StrengthImage.gameObject.SetActive(true);
            } else {
                StrengthImage.gameObject.SetActive(false);
            }
        }

    }
}
