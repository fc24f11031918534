/*
 * Fills the data panel of the dead faction summary. The top band holds the last leader's portrait
 * and the last leading house card; below it come a fixed caption, a 1-unit separator and a fixed
 * label. InitializeDeadFactionSummaryDataController lays out every child once from the given size
 * and spacing. Set only updates the two portraits, so initialization must come first.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

internal class DeadFactionSummaryDataController : ExtendedBehaviour
{
    /// <summary>
    /// Height of the portrait band; the head portrait is also placed this far from the right edge.
    /// </summary>
    private const float HeadPortraitHeight = 76f;

    private TextRenderer DeadText;

    private Image Seperator;

    private TextRenderer LastLedText;

    private DomainCardController HousePortrait;

    private RevisedCharacterCardController HeadPortrait;

    private FactionView Faction;

    private void Awake()
    {
        this.name = "Data Card";

        this.DeadText = TextRenderer.CreateWithinContainer(this.gameObject);
        this.Seperator = UIFactory.CreateWithComponent<Image>("Seperator", this.gameObject)
            .SetConcise(ColorLibrary.Seperator.ToColor());
        this.LastLedText = TextRenderer.CreateWithinContainer(this.gameObject);

        this.HousePortrait = UIFactory.CreateWithComponent<DomainCardController>(this.gameObject);
        this.HeadPortrait = UIFactory.CreateWithComponent<RevisedCharacterCardController>(this.gameObject);
    }

    public void InitializeDeadFactionSummaryDataController(GameManager gameManager, Vector2 size, float textHeight, Vector2 spacing)
    {
        // Height left for the caption after the portrait band, the label row, the 1-unit separator
        // and three vertical gaps. With size 195 by 137, text height 24 and spacing 4, it is 137 -
        // 76 - 24 - 1 - 12 = 24, so the stack ends exactly at 137.
        float halfHeight = size.y - HeadPortraitHeight - textHeight - 1f - spacing.y * 3f;

        Rect headPortraitRect = new Rect(
            size.x - HeadPortraitHeight, 0f,
            HeadPortraitHeight * RevisedCharacterCardController.AspectRatio, HeadPortraitHeight);

        UIFactory.SetPositionInFixedParent(this.HeadPortrait.gameObject, headPortraitRect);
        this.HeadPortrait.InitializeRevisedCharacterCardController(
            gameManager, true, true, true, true, false);

        // Placed left of the head portrait with one horizontal gap, stepping back by the head
        // portrait's width.
        Rect housePortraitRect = new Rect(
            headPortraitRect.xMin - headPortraitRect.width - spacing.x, 0f,
            HeadPortraitHeight * DomainCardController.AspectRatio, HeadPortraitHeight);

        UIFactory.SetPositionInFixedParent(this.HousePortrait.gameObject, housePortraitRect);
        this.HousePortrait.InitializeDomainCardController(gameManager, true, true);

        // The rows below the portraits stack top to bottom, each starting one vertical gap after
        // the previous one: the caption at 76 + 4 = 80, the separator at 108 and the label at 113.
        Rect lastLedRect = new Rect(0f, headPortraitRect.yMax + spacing.y, size.x, halfHeight);
        UIFactory.SetPositionInFixedParent(this.LastLedText.ContainerObject, lastLedRect);
        this.LastLedText.InitializeTextRenderer(gameManager,
            TextType.TooltipLabel, TextAlignmentOptions.BottomRight,
            LazyText.Get("Last Led By"), TextLinkMode.Inactive);

        Rect seperatorRect = new Rect(0f, lastLedRect.yMax + spacing.y, size.x, 1f);
        UIFactory.SetPositionInFixedParent(this.Seperator.gameObject, seperatorRect);

        Rect deadTextRect = new Rect(0f, seperatorRect.yMax + spacing.y, size.x, textHeight);
        UIFactory.SetPositionInFixedParent(this.DeadText.ContainerObject, deadTextRect);
        this.DeadText.InitializeTextRenderer(gameManager,
            TextType.TooltipLabel, TextAlignmentOptions.Left,
            LazyText.Get("Dead Faction"), TextLinkMode.Inactive);
    }

    /// <summary>
    /// Only the portraits depend on the faction; both texts are fixed at initialization.
    /// </summary>
    public void Set(FactionView faction)
    {
        this.Faction = faction;

        HeadPortrait.Set(Faction.LastLeader);
        HousePortrait.Set(Faction.LastLeadingHouse);
    }
}
