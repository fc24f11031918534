/*
 * Builds and fills a small card that describes one house. The card has a one-line name and
 * relationship label, a one-pixel separator, a block of statistics text, and a square head
 * portrait. Awake creates the four child elements, and InitializeDomainSummaryDataController
 * places them inside the given size and initializes them. Set stores the house, points the
 * portrait at its current head and calls UpdateContents. UpdateContents reads the stored House, so
 * Set has to run before it, and it rebuilds both texts from one of four branches: archon, leading,
 * ruling or any other house.
 */
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Telmetra.StarDynasties.Engine.Views.Views;
using EntityView = Telmetra.StarDynasties.Engine.Views.Views.EntityView;

internal class DomainSummaryDataController : GalaxyUpdateLinkedBehaviour
{
    /// <summary>
    /// Used as both the width and the height of the portrait rect, so the portrait is always
    /// square.
    /// </summary>
    private const float HeadPortraitHeight = 76f;
    private TextRenderer NameRelationship;
    private Image Seperator;
    private TextRenderer DataText;
    private DecoratedPortraitController HeadPortrait;
    /// <summary>
    /// Stays null until Set is called, and UpdateContents dereferences it without a check.
    /// </summary>
    private HouseView House;

    private void Awake()
    {
        name = "Data Card";

        NameRelationship = TextRenderer.CreateWithinContainer(gameObject, null);
        Seperator = UIFactory.CreateWithComponent<Image>("Seperator", gameObject).SetConcise(ColorLibrary.Seperator.ToColor());
        DataText = TextRenderer.CreateWithinContainer(gameObject, null);
        HeadPortrait = UIFactory.CreateWithComponent<DecoratedPortraitController>(gameObject);
    }
    public void InitializeDomainSummaryDataController(GameManager gameManager, Vector2 size, float textHeight, Vector2 spacing)
    {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        // The data area takes whatever height the name line, the separator and the two gaps leave.
        // For example, size.y 200, textHeight 20 and spacing.y 5 give 200 - 20 - 1 - 10 = 169.
        var dataHeight = size.y - textHeight - 1 - spacing.y * 2;

        // The portrait sits at the right edge and starts at the same y as the data rect, so it
        // overlaps the right end of the data area rather than getting a column of its own.
        var headPortraitRect = new Rect(size.x - HeadPortraitHeight, 0, HeadPortraitHeight, HeadPortraitHeight);
        HeadPortrait.gameObject.SetPositionInFixedParent(headPortraitRect);
        HeadPortrait.InitializeDecoratedPortraitController(gameManager, true, true, true, true, false);

        var dataRect = new Rect(0, 0, size.x, dataHeight);
        DataText.ContainerObject.SetPositionInFixedParent(dataRect);
        // The data entries are built as SimpleTextElements that carry tooltips, and this renderer
        // uses TooltipOnly. The name line below uses Inactive because it holds plain text.
        DataText.InitializeTextRenderer(gameManager, TextType.UIGeneral, TextAlignmentOptions.TopLeft, null, TextLinkMode.TooltipOnly);
      
        // Each rect starts at the previous rect's yMax plus the gap. With the example above, the
        // separator spans 174 to 175 and the name line spans 180 to 200, which fills size.y
        // exactly.
        var separatorRect = new Rect(0, dataRect.yMax + spacing.y, size.x, 1);
        Seperator.gameObject.SetPositionInFixedParent(separatorRect);

        var nameRelationshipRect = new Rect(0, separatorRect.yMax + spacing.y, size.x, textHeight);
        NameRelationship.ContainerObject.SetPositionInFixedParent(nameRelationshipRect);
        NameRelationship.InitializeTextRenderer(gameManager, TextType.UIGeneral, TextAlignmentOptions.Left, null, TextLinkMode.Inactive);
        // A long label is cut off with an ellipsis instead of growing past its fixed single-line
        // height.
        NameRelationship.overflowMode = TextOverflowModes.Ellipsis;
    }
    public override void UpdateContents()
    {
        base.UpdateContents();

        // The branches are checked in order: archon, then leading, then ruling. A house that
        // matches more than one gets only the first label. Only the archon and leading labels
        // depend on whether this is the player's house or at war with the player.
        var nameRelationship = LazyText.Get();
        if (House.IsArchonHouse)
        {
            if (House.IsPlayerHouse)
            {
                nameRelationship.Append("Your League");
            }
            else
            {
                nameRelationship.Append("League, ");

                var faction = House.GetFaction();
                // War or peace is judged between the house's faction and the player's faction as
                // seen from the galaxy view.
                if (faction.AtWarWith(GameManager.Game.GalaxyView.PlayerFaction))
                {
                    nameRelationship.Append("At War With You");
                }
                else
                {
                    nameRelationship.Append("At Peace With You");
                }
            }
        }
        else if (House.IsLeadingHouse)
        {
            if (House.IsPlayerHouse)
            {
                nameRelationship.Append("Your Faction");
            }
            else
            {
                nameRelationship.Append("Faction, ");

                var faction = House.GetFaction();
                if (faction.AtWarWith(GameManager.Game.GalaxyView.PlayerFaction))
                {
                    nameRelationship.Append("At War With You");
                }
                else
                {
                    nameRelationship.Append("At Peace With You");
                }
            }
        }
        else if (House.IsRulingHouse)
        {
            nameRelationship.Append("Ruling House");
        }
        else
        {
            nameRelationship.Append("Noble House");
        }
        NameRelationship.SetText(nameRelationship);

       
        // The data branches follow the same order as the label branches, so the label and the
        // statistics always describe the same category.
        var data = LazyText.Get();
        if (House.IsArchonHouse)
        {
            data.Append(House.GetName(false).UpperFirst(), Environment.NewLine);

            // The member count is compared with the fair limit to pick the tag. With 3 members and
            // a limit of 5 the result is <pv>3 / 5</pv>, with 6 and 5 it is <nv>6 / 5</nv>, and at
            // exactly 5 it is <v>5 / 5</v>.
            var population = House.Members.Count();
            var limit = House.FairPopulationLimit;
            string populationString;
            if (population < limit)
            {
                populationString = string.Concat("Members: <pv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</pv>");
            }
            else if (population > limit)
            {
                populationString = string.Concat("Members: <nv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</nv>");
            }
            else
            {
                populationString = string.Concat("Members: <v>", House.Members.Count(), " / ", House.FairPopulationLimit, "</v>");
            }

            // Only a house with at least one member gets the population-limit tooltip. An empty
            // house shows the bare string.
            if (population > 0)
            {
                data.Append(new SimpleTextElement(populationString, House.FairPopulationLimitTooltip.AppendSeeTopic("housesizelimit")));
            }
            else
            {
                data.Append(populationString);
            }

            // Two line breaks follow the members line, while only one follows the systems line.
            data.Append(Environment.NewLine + Environment.NewLine);

            // The archon branch counts systems through the league's NumSystems. The leading branch
            // counts them through the faction's Systems collection.
            var systemsString = "Systems: <v>" + House.GetLeague().NumSystems + "</v>";
            data.Append(new SimpleTextElement(systemsString, LazyText.Get("Systems: <v>", House.League.NumSystems, "</v>" + Environment.NewLine + Environment.NewLine + "The number of systems (i.e. colonies) owned by ", House.GetLeague(), ", including the capital system.")));

            data.Append(Environment.NewLine);

            var vassalsString = "Vassals: ";
            // The vassal counts come from the house's faction, and the tag is chosen the same way
            // as for members. For example, 2 of 4 vassals gives <pv>2 / 4</pv>.
            var currentVassals = House.GetFaction().NumVassals;
            var maxVassals = House.GetFaction().MaxVassals;
            if (currentVassals < maxVassals)
            {
                vassalsString += "<pv>" + currentVassals + " / " + maxVassals + "</pv>";
            }
            else if (currentVassals > maxVassals)
            {
                vassalsString += "<nv>" + currentVassals + " / " + maxVassals + "</nv>";
            }
            else
            {
                vassalsString += "<v>" + currentVassals + " / " + maxVassals + "</v>";
            }

            // The tooltip repeats the visible line and then adds the explanation. For the player's
            // own house it also appends the player faction's vassal limit description.
            var vassalTooltip = LazyText.Get(vassalsString + Environment.NewLine + Environment.NewLine + "The number of direct baron and duke vassals of ", House, ", and the maximum number it can currently manage without suffering penalties.");
            if (House.IsPlayerHouse)
            {
                vassalTooltip.Append(Environment.NewLine);
                vassalTooltip.Append(GameManager.Game.GalaxyView.PlayerFaction.VassalLimitDesc);
            }

            // The topic reference is appended last, so it stays at the end even when the player
            // description was added.
            vassalTooltip.AppendSeeTopic("vassallimit");
            data.Append(new SimpleTextElement(vassalsString, vassalTooltip));
        }
        else if (House.IsLeadingHouse)
        {
            // Matches the archon branch except for the source of the systems count.
            data.Append(House.GetName(false).UpperFirst(), Environment.NewLine);

            var population = House.Members.Count();
            var limit = House.FairPopulationLimit;
            string populationString;
            if (population < limit)
            {
                populationString = string.Concat("Members: <pv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</pv>");
            }
            else if (population > limit)
            {
                populationString = string.Concat("Members: <nv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</nv>");
            }
            else
            {
                populationString = string.Concat("Members: <v>", House.Members.Count(), " / ", House.FairPopulationLimit, "</v>");
            }

            if (population > 0)
            {
                data.Append(new SimpleTextElement(populationString, House.FairPopulationLimitTooltip.AppendSeeTopic("housesizelimit")));
            }
            else
            {
                data.Append(populationString);
            }

            data.Append(Environment.NewLine + Environment.NewLine);

            // Faction.Systems is enumerated twice here, once for the visible line and once for the
            // tooltip.
            var systemsString = "Systems: <v>" + House.GetFaction().Systems.Count() + "</v>";
            data.Append(new SimpleTextElement(systemsString, LazyText.Get("Systems: <v>", House.GetFaction().Systems.Count(), "</v>" + Environment.NewLine + Environment.NewLine + "The number of systems (i.e. colonies) owned by ", House.GetFaction(), ", including the capital system.")));

            data.Append(Environment.NewLine);

            var vassalsString = "Vassals: ";
            var currentVassals = House.GetFaction().NumVassals;
            var maxVassals = House.GetFaction().MaxVassals;
            if (currentVassals < maxVassals)
            {
                vassalsString += "<pv>" + currentVassals + " / " + maxVassals + "</pv>";
            }
            else if (currentVassals > maxVassals)
            {
                vassalsString += "<nv>" + currentVassals + " / " + maxVassals + "</nv>";
            }
            else
            {
                vassalsString += "<v>" + currentVassals + " / " + maxVassals + "</v>";
            }

            var vassalTooltip = LazyText.Get(vassalsString + Environment.NewLine + Environment.NewLine + "The number of direct baron and duke vassals of ", House, ", and the maximum number it can currently manage without suffering penalties.");
            if (House.IsPlayerHouse)
            {
                vassalTooltip.Append(Environment.NewLine);
                vassalTooltip.Append(GameManager.Game.GalaxyView.PlayerFaction.VassalLimitDesc);
            }

            vassalTooltip.AppendSeeTopic("vassallimit");
            data.Append(new SimpleTextElement(vassalsString, vassalTooltip));
        }
        else if (House.IsRulingHouse)
        {
            // A ruling house shows only members and systems, with no name line and no vassal line.
            var population = House.Members.Count();
            var limit = House.FairPopulationLimit;
            string populationString;
            if (population < limit)
            {
                populationString = string.Concat("Members: <pv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</pv>");
            }
            else if (population > limit)
            {
                populationString = string.Concat("Members: <nv>", House.Members.Count(), " / ", House.FairPopulationLimit, "</nv>");
            }
            else
            {
                populationString = string.Concat("Members: <v>", House.Members.Count(), " / ", House.FairPopulationLimit, "</v>");
            }

            if (population > 0)
            {
                data.Append(new SimpleTextElement(populationString, House.FairPopulationLimitTooltip.AppendSeeTopic("housesizelimit")));
            }
            else
            {
                data.Append(populationString);
            }

            data.Append(Environment.NewLine + Environment.NewLine);

            // The systems count is a fixed 1, not read from the house, as the tooltip text
            // explains.
            var systemsString = "Systems: <v>1</v>";
            data.Append(new SimpleTextElement(systemsString, LazyText.Get("Systems: <v>1</v>" + Environment.NewLine + Environment.NewLine + "A ruling house can only directly rule one colony.")));
        }
        else
        {
            // Any other house shows an untagged members count, with a tooltip only when it has at
            // least one member.
            var population = House.Members.Count();
            var limit = House.FairPopulationLimit;
            if (population > 0)
            {
                data.Append(new SimpleTextElement("Members: " + population + " / " + limit, House.FairPopulationLimitTooltip.AppendSeeTopic("housesizelimit")));
            }
            else
            {
                data.Append("Members: " + population + " / " + limit);
            }
        }
        DataText.SetText(data);

    }
    /// <summary>
    /// The house is stored before the portrait is set and the text is rebuilt, because
    /// UpdateContents reads House.
    /// </summary>
    public void Set(HouseView house)
    {
        House = house;
        HeadPortrait.Set(house.CurrentHead, null);
        UpdateContents();
    }
}
