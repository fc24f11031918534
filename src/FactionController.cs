/*
 * Two Unity UI components that display a character. The ribbon puts a character card on the left,
 * scaled to keep the card's reference aspect ratio at the ribbon's height, and a data area on the
 * right. The data area holds optional name, state and text strips stacked from the top in the
 * order ConfigureRibbon lists them. SetCharacter stores its arguments so UpdateContents can replay
 * them, but it only fills strips for sections already configured. The skills bar builds five
 * icon-and-score markers in Awake, spaces them evenly across a width chosen by whether the
 * character is the player's, and refreshes each marker's score and tooltip from the character's
 * visible skills.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.UI.Controls;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.UI.Triggers;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Telmetra.StarDynasties.Engine.Maths;


internal class CharacterRibbonController : PooledGalaxyUpdateLinkedBehaviour
    {

    private CharacterCardController CharacterCard;
    private GameObject DataSection;
    /// <summary>
    /// The name, state and text strips are created lazily by ConfigureRibbon the first time their
    /// section is requested, then only hidden or shown on later calls.
    /// </summary>
    private TextRenderer NameBar;
    private TextRenderer TextBar;
    private EntityStateBarControl EntityStateBar;
    private TooltipController TooltipController;

    /// <summary>
    /// These hold the last arguments to SetCharacter; UpdateContents replays them and
    /// RepositionStates reads CurrentCharacter and AtTime.
    /// </summary>
    private CharacterView CurrentCharacter;
    private CharacterView ContrastCharacter;
    private WorldTime AtTime;

    /// <summary>
    /// Holds the sections in the order last passed to ConfigureRibbon; SetCharacter walks it to
    /// decide which strips to fill.
    /// </summary>
    private List<CharacterRibbonSection> SectionList = new List<CharacterRibbonSection>();

    void Awake()
        {
        CharacterCard = UIFactory.CreateWithComponent<CharacterCardController>(gameObject);
        DataSection = UIFactory.CreateEmpty(gameObject);
        TooltipController = gameObject.AddComponent<TooltipController>();
        }

    public void InitializeCharacterRibbonController(GameManager gameManager)
        {
        InitializePooledGalaxyUpdateLinkedBehaviour(gameManager);
        
        TooltipController.InitializeTooltipController(GameManager);

        CharacterCard.InitializeCharacterCardController(GameManager, true, true, true, true);
        SectionList.Clear();
        }

    protected void OnRectTransformDimensionsChange()
        {
        var rect = GetComponent<RectTransform>();
        // Keeps the card at its reference aspect ratio, for example a ribbon 100 tall with a
        // RefSize of 150 by 200 gives a card 75 wide.
        float cardWidth = rect.rect.height * CharacterCardController.RefSize.x / CharacterCardController.RefSize.y;

        UIFactory.SetPositionInFixedParent(CharacterCard.gameObject, new Rect(0, 0, cardWidth, rect.rect.height));
        UIFactory.SetPositionInFixedParent(DataSection, new Rect(cardWidth, 0, rect.rect.width - cardWidth, rect.rect.height));

        // The state strip is built from the data area's width, so it must be rebuilt whenever the
        // ribbon resizes.
        RepositionStates();
        }

    /// <summary>
    /// Used as the anchor rect so each strip's placement is relative to the whole data area.
    /// </summary>
    private static readonly Rect UnitRect = new Rect(0, 0, 1, 1);

    public override void UpdateContents()
        {
        SetCharacter(CurrentCharacter, ContrastCharacter, AtTime);
        }

    /// <summary>
    /// Hides every existing strip first, then re-shows only the listed ones, so omitted sections
    /// disappear. `top` walks down from 1 in normalized height; for Name then State the name strip
    /// spans 0.75 to 1 and the state strip spans 0.375 to 0.75. All three sections together use
    /// exactly the full height.
    /// </summary>
    public void ConfigureRibbon(params CharacterRibbonSection[] sections)
        {
        SectionList.Clear();

        if (NameBar != null) NameBar.ContainerObject.SetActive(false);
        if (EntityStateBar != null) EntityStateBar.gameObject.SetActive(false);
        if (TextBar != null) TextBar.ContainerObject.SetActive(false);

        float top = 1f;

        for (int i = 0; i < sections.Length; i++)
            {
            if (sections[i] == CharacterRibbonSection.Name)
                {
                top -= 0.25f;

                if (NameBar == null)
                    {
                    NameBar = TextRenderer.CreateWithinContainer(DataSection);

                    // Placement is set only when the strip is created, so a later configuration
                    // with a different order keeps the slot computed on the first call.
                    UIFactory.SetCustomStretch(NameBar.ContainerObject, UnitRect, new Rect(0, top, 1, 0.25f));
                    NameBar.InitializeTextRenderer(GameManager, TextType.DisplayTiny2, TextAlignmentOptions.Left);
                    NameBar.margin = new Vector4(2, 0, 0, 0);
                    }
                else NameBar.ContainerObject.SetActive(true);
                }

            if (sections[i] == CharacterRibbonSection.State)
                {
                top -= 0.375f;

                if (EntityStateBar == null)
                    {
                    EntityStateBar = UIFactory.CreateWithComponent<EntityStateBarControl>(DataSection);
                    UIFactory.SetCustomStretch(EntityStateBar.gameObject, UnitRect, new Rect(0, top, 1, 0.375f));
                    }
                else EntityStateBar.gameObject.SetActive(true);
                }

            if (sections[i] == CharacterRibbonSection.LongText)
                {
                top -= 0.375f;

                if (TextBar == null)
                    {
                    // Unlike the name strip, this strip has a background colour and active links.
                    TextBar = TextRenderer.CreateWithinContainer(DataSection, UIFactory._TextBackgroundColor);

                    UIFactory.SetCustomStretch(TextBar.ContainerObject, UnitRect, new Rect(0, top, 1, 0.375f));
                    TextBar.InitializeTextRenderer(GameManager, TextType.DisplayTiny2, TextAlignmentOptions.Left, linkMode: TextLinkMode.Active);
                    TextBar.margin = new Vector4(2, 0, 0, 0);
                    }
                else TextBar.ContainerObject.SetActive(true);
                }

            SectionList.Add(sections[i]);
            }
        }

    /// <summary>
    /// The card is always updated, but strips are filled only for sections already in SectionList.
    /// With a Name section, `character` must not be null because its properties are read.
    /// </summary>
    public void SetCharacter(CharacterView character, CharacterView contrastCharacter = null, WorldTime atTime = null)
        {
        CurrentCharacter = character;
        ContrastCharacter = contrastCharacter;
        AtTime = atTime;

        CharacterCard.SetCharacter(character, contrastCharacter, atTime);

        for (int i = 0; i < SectionList.Count; i++)
            {
            if (SectionList[i] == CharacterRibbonSection.Name)
                {
                if (character.IsVisible)
                    {
                    // A visible living character gets the name plus age, while a visible dead
                    // character gets the name with an empty suffix. An invisible character shows
                    // the name alone.
                    NameBar.SetText(LazyText.Get(character, character.IsAlive ? ", Age: " + character.AgeInYears : string.Empty));
                    }
                else NameBar.SetText(LazyText.Get(character));
                }

            if (SectionList[i] == CharacterRibbonSection.State)
                RepositionStates();
            }
        }

    /// <summary>
    /// Does nothing unless a LongText section was configured at some point. SetCharacter and
    /// UpdateContents never touch this strip, so its text persists until replaced.
    /// </summary>
    public void SetText(LazyText text)
        {
        if (TextBar != null)
            TextBar.SetText(text);
        }

    void RepositionStates()
        {
        // Skips the work when the state strip was never created or was hidden by the last
        // ConfigureRibbon call.
        if (EntityStateBar != null && EntityStateBar.gameObject.activeSelf)
            {
            float width = DataSection.GetComponent<RectTransform>().rect.width;

            EntityStateBar.InitializeEntityStateBarControl(GameManager, new Vector2(width, 24), 24, 42);
            EntityStateBar.Set(CurrentCharacter, AtTime);
            }
        }
    }
internal class CharacterSkillsBarController : GalaxyUpdateLinkedBehaviour
    {
    /// <summary>
    /// Default bar width for non-player characters; player characters get 380 instead.
    /// </summary>
    public static readonly Vector2 Size = new Vector2(345, 32);

    private static readonly Vector2 IconSize = new Vector2(24, 24);
    private static readonly Vector2 TextSize = new Vector2(38, Size.y);
    /// <summary>
    /// Each marker is the icon plus its score text side by side: 24 + 38 = 62 wide and max(24, 32)
    /// = 32 tall.
    /// </summary>
    private static readonly Vector2 SkillSize = new Vector2(IconSize.x + TextSize.x, Math.Max(IconSize.y, TextSize.y));

    private TooltipController TooltipController;

    private CharacterView Character;

    /// <summary>
    /// Keyed by skill name, so the keys must match `skill.Name` from VisibleSkills, or UpdateMarker
    /// throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, GameObject> MarkerObjects = new Dictionary<string, GameObject>();
    private Dictionary<string, TextRenderer> ScoreTexts = new Dictionary<string, TextRenderer>();
    /// <summary>
    /// Keeps the markers in creation order so Resize can lay them out left to right.
    /// </summary>
    private List<GameObject> MarkerList = new List<GameObject>();

    /// <summary>
    /// Declared as float so the spacing division in Resize is not integer division.
    /// </summary>
    private const float NumSkills = 5;

    void Awake()
        {
        gameObject.name = "Skills Bar";

        TooltipController = gameObject.AddComponent<TooltipController>();

        TextRenderer text;

        MarkerObjects["Administration"] = AddSkillMarker(0, "administration", "administration", out text);
        MarkerList.Add(MarkerObjects["Administration"]);
        ScoreTexts["Administration"] = text;

        MarkerObjects["Military"] = AddSkillMarker(1, "icon_military", "military", out text);
        MarkerList.Add(MarkerObjects["Military"]);
        ScoreTexts["Military"] = text;

        MarkerObjects["Diplomacy"] = AddSkillMarker(2, "diplomacy", "diplomacy", out text);
        MarkerList.Add(MarkerObjects["Diplomacy"]);
        ScoreTexts["Diplomacy"] = text;

        MarkerObjects["Security"] = AddSkillMarker(3, "security", "security", out text);
        MarkerList.Add(MarkerObjects["Security"]);
        ScoreTexts["Security"] = text;

        MarkerObjects["Technology"] = AddSkillMarker(4, "technology", "technology", out text);
        MarkerList.Add(MarkerObjects["Technology"]);
        ScoreTexts["Technology"] = text;
        }

    public void InitializeCharacterSkillsBarController(GameManager gameManager)
        {
        InitializeGalaxyUpdateLinkedBehaviour(gameManager);

        TooltipController.InitializeTooltipController(gameManager);
        }

    /// <summary>
    /// Set must be called before this runs, since it reads Character.
    /// </summary>
    public override void UpdateContents()
        {
        base.UpdateContents();

        foreach (CharacterView.CharacterSkill skill in Character.VisibleSkills)
            UpdateMarker(skill);
        }

    public void Set(CharacterView character)
        {
        Character = character;

        Resize(character.IsPlayerCharacter ? 380 : Size.x);

        UpdateContents();
        }

    void Resize(float width)
        {
        // Spreads the leftover width over the four gaps. At 345 the gap is (345 - 310) / 4 = 8.75,
        // so the markers start at 0, 70.75, 141.5, 212.25 and 283, and the last one ends at 345.
        // At 380 the gap is 17.5.
        float space = (width - SkillSize.x * NumSkills) / (NumSkills - 1);

        for (int i = 0; i < MarkerList.Count; i++)
            UIFactory.SetPositionInFixedParent(MarkerList[i], new Rect(i * (SkillSize.x + space), 0, SkillSize.x, SkillSize.y));
        }

    GameObject AddSkillMarker(int offset, string iconID, string codexTopicID, out TextRenderer scoreText)
        {
        GameObject markerObject = UIFactory.CreateEmpty("Skill Marker", gameObject);
        // Clicking anywhere on the marker opens the Codex topic given for that skill.
        markerObject.AddComponent<PointerClickHandler>().PointerClicked += (s, ed) => GameManager.Codex.NavigateToLoud(codexTopicID);

        Image iconImage = UIFactory.CreateWithComponent<Image>("Icon", markerObject);
        // Centres the icon vertically: (32 - 24) * 0.5 = 4 from the top.
        UIFactory.SetPositionInFixedParent(iconImage.gameObject, new Rect(0, (SkillSize.y - IconSize.y) * 0.5f, IconSize.x, IconSize.y));
        iconImage.sprite = MainManager.ResourceManager.GetImage(iconID);

        scoreText = TextRenderer.CreateWithinContainer(markerObject);
        UIFactory.SetPositionInFixedParent(scoreText.ContainerObject, new Rect(IconSize.x, 0, TextSize.x, TextSize.y));
        scoreText.InitializeTextRenderer(null, TextType.DisplayMonospaceTiny, TextAlignmentOptions.Left);
        scoreText.margin = new Vector4(4, 0, 0, 0);

        return markerObject;
        }

    /// <summary>
    /// Visible characters show their level, and adults get a detailed tooltip. Invisible characters
    /// get a "?" score and an "Unknown" tooltip whatever their age or status.
    /// </summary>
    void UpdateMarker(CharacterView.CharacterSkill skill)
        {
        if (Character.IsVisible)
            {
            LazyText tooltip;

            if (Character.IsAdult)
                {
                // The description is looked up under the key "CharacterPanel.Skills.<skill
                // name>.Tooltip", so each skill name needs a matching entry.
                tooltip = LazyText.Get(skill.Name, ": ")
                    .AppendInColor(ColorLibrary.NeutralValue.ToColor(), skill.Level.ToString("n0")).Append(Environment.NewLine)
                    .Append(Environment.NewLine, Parameters.GetString("CharacterPanel.Skills." + skill.Name + ".Tooltip"));

                // The modifier block is added only when there are modifiers, so no empty trailing
                // line is added.
                if (!skill.Modifiers.IsEmpty)
                    tooltip.Append(Environment.NewLine, skill.Modifiers);

                tooltip.AppendClickForTopic(skill.Name.ToLower());
                }

            else tooltip = LazyText.Get(skill.Name, ": ??", Environment.NewLine, "This character is too young to tell what they are going to be good at");

            // For dead characters the tooltip is not replaced, so the marker keeps whatever
            // tooltip it had before.
            if (Character.IsAlive)
                TooltipController.SetTooltipText(MarkerObjects[skill.Name], tooltip);

            // The score is shown for children too, even though their tooltip hides it behind "??".
            LazyText scoreText = LazyText.Get(skill.Level.ToString("n0"));
            ScoreTexts[skill.Name].SetText(scoreText, ColorManager.TextSecondary);
            }
        else
            {
            TooltipController.SetTooltipText(MarkerObjects[skill.Name], LazyText.Get(skill.Name, ": Unknown"));

            ScoreTexts[skill.Name].SetText(LazyText.Get("?"), ColorManager.Text);
            }
        }
    }
