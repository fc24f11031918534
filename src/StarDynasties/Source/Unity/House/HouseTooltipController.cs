/*
 * Builds and fills a tooltip that describes one house. At the top is a house summary. Below it, a
 * horizontal row holds the heir section and either the legal head section or a "No Acting Head"
 * placeholder, and optional help text comes last. Awake builds the whole hierarchy once.
 * InitializeHouseTooltipController must then be called with a GameManager before SetHouse, because
 * SetHouse reads GameManager.ShowHelpTooltips and uses the child controllers set up there. The two
 * character cards are taken from the global object pool in Awake and handed back in OnDestroy.
 */
#region

using System;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

internal class HouseTooltipController : PooledBehaviour {
    private GameManager GameManager;

    private HouseView House;

    private HouseSummaryController HouseSummary;

    private CharacterCardController Heir;
    private TextRenderer HeirTitle;
    private TextRenderer HeirName;

    private CharacterCardController LegalHead;
    private TextRenderer LegalHeadName;

    /// <summary>
    /// This and LegalHeadReplacementControl are siblings in the heir row, and SetHouse always keeps
    /// exactly one of them active, chosen by whether the house has an acting head.
    /// </summary>
    private GameObject LegalHeadControl;
    private GameObject LegalHeadReplacementControl;


    private TextRenderer HelpText;

    private void Awake() {
        this.name = "House Tooltip";

        this.gameObject.AddComponent<RectTransform>();
        UIFactory.SetSize(this.gameObject, 240f);
        UIFactory.AddTooltipBackground(this.gameObject);
        UIFactory.AddBorder(this.gameObject);

        // Only the vertical fit is set, so the tooltip's height follows whichever sections
        // SetHouse leaves active.
        UIFactory.AddContentSizeFitter(this.gameObject, verticalFit: ContentSizeFitter.FitMode.PreferredSize);

        UIFactory.AddLayoutGroup<VerticalLayoutGroup>(this.gameObject, new RectOffset(2, 2, 2, 2));

        HouseSummary = UIFactory.CreateWithComponent<HouseSummaryController>(this.gameObject);

        var heirAndLegalHead = UIFactory.CreateEmpty("Heir & Legal Head", this.gameObject);
        UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heirAndLegalHead, new RectOffset(2, 2, 2, 2), spacing: 4f);




        // Heir Container
        {
            // The legal head section and the placeholder also use a preferred width of 200, so
            // whichever of them SetHouse activates takes the same width next to this section.
            var heirContainer = UIFactory.CreateEmpty("Heir Section", heirAndLegalHead);

            heirContainer.AddComponent<LayoutElement>().preferredWidth = 200f;

            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(heirContainer);

            this.HeirTitle = TextRenderer.CreateWithinContainer(heirContainer);
            this.HeirTitle.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.TooltipTitle].MinimumPixelHeight, 0f, 100f);
            this.HeirTitle.InitializeTextRenderer(null, TextType.TooltipTitle, TextAlignmentOptions.Left, "Heir".Get());

            var heir = UIFactory.CreateEmpty("Heir", heirContainer);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(heir);
            // The card comes from the shared pool and is parented under the heir row, so it must
            // be released in OnDestroy rather than left to be destroyed with this object.
            this.Heir = MainManager.GlobalObjectPool.Get<CharacterCardController>(heir);
            this.Heir.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);

            this.HeirName = TextRenderer.CreateWithinContainer(heir, UIFactory._TextBackgroundColor);
            this.HeirName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
        }

        // Legal Head Container
        {
            var legalHeadContainer = UIFactory.CreateEmpty("Legal Head Section", heirAndLegalHead);
            this.LegalHeadControl = legalHeadContainer;
            legalHeadContainer.AddComponent<LayoutElement>().preferredWidth = 200f;

            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(legalHeadContainer);
            {
                var legalHeadTitle = TextRenderer.CreateWithinContainer(legalHeadContainer);
                legalHeadTitle.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.TooltipTitle].MinimumPixelHeight, 0f, 100f);
                legalHeadTitle.InitializeTextRenderer(null, TextType.TooltipTitle, TextAlignmentOptions.Left, "Legal Head".Get());
            }


            var legalHead = UIFactory.CreateEmpty("Legal Head", legalHeadContainer);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(legalHead);
            this.LegalHead = MainManager.GlobalObjectPool.Get<CharacterCardController>(legalHead);
            this.LegalHead.LayoutElement.SetConcise(0f, 0f, 77f, 0f, 0f, 0f);
            this.LegalHeadName = TextRenderer.CreateWithinContainer(legalHead, UIFactory._TextBackgroundColor);
            this.LegalHeadName.ContainerLayoutElement.SetConcise(0f, 0f, 70f, 0f, 0f, 100f);
        }

        // Legal Head "None" Text
        {
            var legalHeadReplacementContainer = UIFactory.CreateEmpty("Legal Head Replacement Text Control", heirAndLegalHead);
            this.LegalHeadReplacementControl = legalHeadReplacementContainer;
            legalHeadReplacementContainer.AddComponent<LayoutElement>().preferredWidth = 200f;

            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(legalHeadReplacementContainer);
            {
                // This spacer has a 12-unit minimum height and pushes the placeholder text down.
                // The text container below uses flexibleHeight 1000, so it takes whatever height
                // remains in the section.
                var offset = UIFactory.CreateEmpty("Empty Space", legalHeadReplacementContainer);
                UIFactory.AddLayoutElement(offset, minHeight: 12f);

                var textContainer = UIFactory.CreateEmpty("Text Container", legalHeadReplacementContainer);
                UIFactory.AddTextBackground(textContainer);
                UIFactory.AddLayoutElement(textContainer, flexibleHeight: 1000f);
                UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(textContainer);

                var subContainer = UIFactory.CreateEmpty("Sub container", textContainer);
                UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(subContainer, new RectOffset(8, 8, 8, 8));

                var text = TextRenderer.CreateWithinContainer(subContainer);
                text.InitializeTextRenderer(null, TextType.TooltipTitle, TextAlignmentOptions.Center, "No Acting Head".Get(), color: UIFactory._TextFixedColor);
            }
        }

        HelpText = TextRenderer.CreateWithinContainer(this.gameObject);
        // The minimum height is 3.25 times the body font's minimum pixel height, which leaves room
        // for the three help lines. For example, a value of 16 gives 52.
        HelpText.ContainerLayoutElement.SetConcise(0f, TextRenderer.FontConfigMap[TextType.Body].MinimumPixelHeight * 3.25f, 0f, 0f, 0f, 0f);
        HelpText.margin = new Vector4(2f, 0f, 0f, 0f);
        HelpText.InitializeTextRenderer(null, TextType.TooltipContents, TextAlignmentOptions.BottomLeft, 
            LazyTextExtensions.AppendInColor(
                LazyText.Get(),
                UIFactory._TextLinkColor,
                "Left or Right Click to focus on this house", Environment.NewLine,
                "Middle Click to move to its home system", Environment.NewLine,
                "Double Click to focus on its head"
            ));
    }

    public override void OnDestroy() {
        // Both pooled cards are returned before base.OnDestroy runs, while this object still holds
        // the references.
        MainManager.GlobalObjectPool.Release(Heir);
        MainManager.GlobalObjectPool.Release(LegalHead);
        base.OnDestroy();
    }

    /// <summary>
    /// Must run after Awake has created the child controllers and renderers. The name renderers get
    /// the GameManager here, while the static titles were set up without one in Awake.
    /// </summary>
    public void InitializeHouseTooltipController(GameManager gameManager) {
        this.GameManager = gameManager;

        HouseSummary.InitializeHouseSummaryController(gameManager);
        Heir.InitializeCharacterCardController(gameManager);
        LegalHead.InitializeCharacterCardController(gameManager);

        HeirName.InitializeTextRenderer(gameManager, TextType.TooltipContents, TextAlignmentOptions.Center);
        LegalHeadName.InitializeTextRenderer(gameManager, TextType.TooltipContents, TextAlignmentOptions.Center);
    }

    public void SetHouse(HouseView house) {
        House = house;
        // The house name is put in the GameObject name so each tooltip can be told apart in the
        // scene hierarchy.
        this.name = $"House Tooltip ({House.GetName()})";

        HouseSummary.SetHouse(House);

        if (House.Heir != null) {
            Heir.gameObject.SetActive(true);
            HeirName.ContainerObject.SetActive(true);

            HeirTitle.SetText("Heir".Get());
            Heir.SetCharacter(House.Heir, House.CurrentHead);
            HeirName.SetText(House.Heir.GetName());
        } else {
            // The heir title is blanked rather than deactivated, so the heir section stays in the
            // row while its card and name are hidden.
            HeirTitle.SetText(string.Empty.Get());
            Heir.gameObject.SetActive(false);
            HeirName.ContainerObject.SetActive(false);
        }

        // Only the contents are updated here. Whether the legal head section is visible is decided
        // below by ActingHead, not by LegalHead, so with no legal head the card keeps its previous
        // contents.
        if (House.LegalHead != null) {
            LegalHead.SetCharacter(House.LegalHead, House.CurrentHead);
            LegalHeadName.SetText(House.LegalHead.GetName());
        }

        if (House.ActingHead == null) {
            LegalHeadReplacementControl.SetActive(true);
            LegalHeadControl.SetActive(false);
        } else {
            LegalHeadReplacementControl.SetActive(false);
            LegalHeadControl.SetActive(true);
        }

        // The && operators short-circuit, so IsVisible is read only when CurrentHead is not null.
        // The help text shows only when the setting is on and the current head exists and is
        // visible.
        HelpText.ContainerObject.SetActive(
            GameManager.ShowHelpTooltips && House.CurrentHead != null && House.CurrentHead.IsVisible
        );
    }
}
