/*
 * Builds a character summary panel and fills it from a CharacterView. The panel shows a name line
 * and a relationship/age line, a pooled character card beside league, faction, house and star
 * system labels, a general opinion control, a states bar, a five-skill row and a contact level
 * icon that appears only in debug mode. Awake builds the widget tree without a GameManager.
 * InitializeCharacterSummaryController must run next: it hands the GameManager to every child,
 * registers this behaviour for galaxy updates and resets all Show flags to true. SetCharacter then
 * stores the character and pushes it to the card, and UpdateContents decides which sections are
 * visible and what they display.
 */
using System;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ContactLevel = Telmetra.StarDynasties.Engine.Relationships.Contact.ContactLevel;
using CharacterView = Telmetra.StarDynasties.Engine.Views.CharacterView;

namespace Assets.Scripts
{
    /// <summary>
    /// Overrides UpdateContents from GalaxyUpdateLinkedBehaviour, and registers itself through
    /// InitializeGalaxyUpdateLinkedBehaviour during initialization.
    /// </summary>
    internal class CharacterSummaryController : GalaxyUpdateLinkedBehaviour
    {
        /// <summary>
        /// When this is null, UpdateContents hides the whole panel instead of drawing anything.
        /// </summary>
        private CharacterView Character;

        /// <summary>
        /// Read only when UpdateContents passes it to GeneralOpinionControl.Set.
        /// </summary>
        private bool IsLeft;

        /// <summary>
        /// These child widgets are created once in Awake and then reused for every character shown.
        /// </summary>
        private TextRenderer Name;
        private TextRenderer RelationshipAge;
        private CharacterCardController Card;
        private LeagueLabel League;
        private FactionLabel Faction;
        private HouseLabel House;
        private StarSystemLabel StarSystem;
        private GeneralOpinionController GeneralOpinionControl;
        private EntityStateBarControl StatesBarControl;
        private Image ContactLevelImage;

        /// <summary>
        /// One tooltip component serves the skills heading, each skill marker and the contact level
        /// icon.
        /// </summary>
        private TooltipController TooltipController;

        /// <summary>
        /// The marker objects carry the skill tooltips, and the paired score texts show the levels.
        /// Both are filled by AddSkillMarker.
        /// </summary>
        private TextRenderer SkillsLabel;
        private GameObject SkillsBar;
        private GameObject AdminSkillMarker;
        private GameObject MilitarySkillMarker;
        private GameObject SecuritySkillMarker;
        private GameObject DiplomacySkillMarker;
        private GameObject MedicalSkillMarker;
        private TextRenderer AdministrationSkillScoreText;
        private TextRenderer MilitarySkillScoreText;
        private TextRenderer SecuritySkillScoreText;
        private TextRenderer DiplomacySkillScoreText;
        private TextRenderer MedicalSkillScoreText;

        /// <summary>
        /// Read only in SetCharacter, where it is passed to the card, so a change takes effect only
        /// on the next SetCharacter call.
        /// </summary>
        public CharacterView ContrastCharacter { get; set; }
        /// <summary>
        /// All five Show flags are forced to true by InitializeCharacterSummaryController. To hide
        /// a section, set its flag after initialization and before SetCharacter or UpdateContents.
        /// </summary>
        public bool ShowApprovalBars { get; set; }
        public bool ShowHappinessBar { get; set; }
        public bool ShowGeneralOpinion { get; set; }
        public bool ShowTraitsStates { get; set; }
        public bool ShowSkills { get; set; }

        /// <summary>
        /// Runs before any GameManager is known, so widgets that need one are only created here.
        /// SkillsLabel and the skill score texts are initialized with a null GameManager.
        /// </summary>
        private void Awake()
        {
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(gameObject, null, TextAnchor.UpperLeft, true, false);
            UIFactory.AddContentSizeFitter(gameObject, ContentSizeFitter.FitMode.Unconstrained, ContentSizeFitter.FitMode.PreferredSize);
            // The width of 320 matches the default width used by the shorter initialize overload,
            // and that width in turn sizes the states bar.
            UIFactory.SetSize(gameObject, 320, -1);

            Name = TextRenderer.CreateWithinContainer(gameObject);
            Name.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 22f, 0f, 0f);
            RelationshipAge = TextRenderer.CreateWithinContainer(gameObject);
            RelationshipAge.ContainerLayoutElement.SetConcise(0f, 0f, 0f, 16f, 0f, 0f);

            GameObject cardAndCoreDataSubPanel = UIFactory.CreateEmpty("Character Card and Core Data", gameObject);
            UIFactory.AddLayoutGroup<HorizontalLayoutGroup>(cardAndCoreDataSubPanel, new RectOffset(2, 2, 2, 2), TextAnchor.UpperLeft, spacing: 2);

            GameObject coreDataSubPanel = UIFactory.CreateEmpty("Core Data", cardAndCoreDataSubPanel);
            UIFactory.AddLayoutGroup<VerticalLayoutGroup>(coreDataSubPanel, null, TextAnchor.UpperLeft, spacing: 2);
            UIFactory.AddLayoutElement(coreDataSubPanel, 0f, 0f, 1380f, 0f, 0f, 0f);

            League = UIFactory.CreateWithComponent<LeagueLabel>(coreDataSubPanel);
            Faction = UIFactory.CreateWithComponent<FactionLabel>(coreDataSubPanel);
            House = UIFactory.CreateWithComponent<HouseLabel>(coreDataSubPanel);
            StarSystem = UIFactory.CreateWithComponent<StarSystemLabel>(coreDataSubPanel);

            // The card is taken from the global object pool rather than created, and OnDestroy
            // returns it to that pool.
            Card = MainManager.GlobalObjectPool.Get<CharacterCardController>(cardAndCoreDataSubPanel);

            Card.LayoutElement.SetConcise(0f, 0f, 1760f, 0f, 0f, 0f);

            GeneralOpinionControl = UIFactory.CreateWithComponent<GeneralOpinionController>(gameObject);
            GeneralOpinionControl.LayoutElement.SetConcise(0f, 0f, 0f, 24f, 100000f, 0f);

            GameObject statesBarContainer = UIFactory.CreateEmpty("Entity State Bar Container", gameObject);
            statesBarContainer.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 40f, 0f, 0f);

            StatesBarControl = UIFactory.CreateWithComponent<EntityStateBarControl>(statesBarContainer);
            // The bar sits inset by 4 at a fixed rect inside its container. The initializer gives
            // it a width of width - 8, so the default width of 320 yields 312, which matches this
            // rect.
            UIFactory.SetPositionInFixedParent(StatesBarControl.gameObject, new Rect(4f, 4f, 312f, 32f));

            SkillsLabel = TextRenderer.CreateWithinContainer(gameObject);
            // The heading height is the standard font's minimum pixel height plus 4, so the row
            // follows the font configuration.
            SkillsLabel.ContainerLayoutElement.SetConcise(0f, 0f, 0f, TextRenderer.FontConfigMap[TextType.Standard].MinimumPixelHeight + 4f, 0f, 0f);
            SkillsLabel.InitializeTextRenderer(null, TextType.Standard, TextAlignmentOptions.Bottom, LazyText.Get("Skills"));

            SkillsBar = UIFactory.CreateEmpty("Skills Bar", gameObject);
            SkillsBar.AddComponent<LayoutElement>().SetConcise(0f, 0f, 0f, 38f, 0f, 0f);
            SkillsBar.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(2, 4, 0, 4), TextAnchor.UpperLeft, spacing: 0);

            GameObject skillsSubPanel = UIFactory.CreateEmpty("Skills Sub-Panel", SkillsBar);
            UIFactory.AddBorder(skillsSubPanel);
            skillsSubPanel.AddComponent<LayoutElement>();
            skillsSubPanel.AddComponent<HorizontalLayoutGroup>().SetConcise(new RectOffset(4, 4, 4, 4), TextAnchor.UpperLeft, spacing: 0);

            // Each call returns the marker object, which receives the tooltip, and outputs the
            // score text, which receives the level. UpdateContents links these pairs to skills by
            // name.
            AdminSkillMarker = AddSkillMarker(skillsSubPanel, "administration", out AdministrationSkillScoreText);
            MilitarySkillMarker = AddSkillMarker(skillsSubPanel, "icon_military", out MilitarySkillScoreText);
            SecuritySkillMarker = AddSkillMarker(skillsSubPanel, "security", out SecuritySkillScoreText);
            DiplomacySkillMarker = AddSkillMarker(skillsSubPanel, "diplomacy", out DiplomacySkillScoreText);
            MedicalSkillMarker = AddSkillMarker(skillsSubPanel, "technology", out MedicalSkillScoreText);

            ContactLevelImage = UIFactory.CreateWithComponent<Image>(gameObject);
            // ignoreLayout keeps the icon out of the vertical layout, so it floats at the panel's
            // top-right corner.
            ContactLevelImage.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;

            UIFactory.SetPositionFromTopRight(ContactLevelImage.gameObject, 2, -2, 32, 32);

            TooltipController = gameObject.AddComponent<TooltipController>();
        }

        /// <summary>
        /// Convenience overload that uses the default width of 320.
        /// </summary>
        public void InitializeCharacterSummaryController(GameManager gameManager, TextLinkMode linkMode, bool isHoverSensitive = true)
        {
            InitializeCharacterSummaryController(gameManager, linkMode, isHoverSensitive, 320);
        }

        /// <summary>
        /// Must run after Awake and before SetCharacter. The width argument affects only the states
        /// bar size.
        /// </summary>
        public void InitializeCharacterSummaryController(GameManager gameManager, TextLinkMode linkMode, bool isHoverSensitive, float width)
        {
            TooltipController.InitializeTooltipController(gameManager);
            InitializeGalaxyUpdateLinkedBehaviour(gameManager, false);

            Card.InitializeCharacterCardController(gameManager, isClickable: false, isHoverSensitive: isHoverSensitive);
            League.InitializeLeagueLabel(gameManager, linkMode);
            Faction.InitializeFactionLabel(gameManager, linkMode);
            House.InitializeHouseLabel(gameManager, linkMode);
            StarSystem.InitializeStarSystemLabel(gameManager, linkMode);
            Name.InitializeTextRenderer(gameManager, TextType.Title, TextAlignmentOptions.Center);
            RelationshipAge.InitializeTextRenderer(gameManager, TextType.SmallText, TextAlignmentOptions.Center);
            // With a width of 320, the bar is sized 312 by 32.
            StatesBarControl.InitializeEntityStateBarControl(gameManager, new Vector2(width - 8f, 32f), 32f, 48f);
            GeneralOpinionControl.InitializeGeneralOpinionController(gameManager);

            // The heading tooltip is static, so it is set once here rather than on each refresh.
            TooltipController.SetTooltipText(SkillsLabel.ContainerObject, LazyText.Get(
                $"This section shows you the skill level of this character in each area." +
                $"{Environment.NewLine}{Environment.NewLine}" +
                $"Characters have different levels of aptitude in different skills.  You can find out the aptitude level of a character in a particular skill by assigning them to the related role for a turn (if they are a member of your house)."));

            // These assignments override any flags set before initialization.
            ShowTraitsStates = true;
            ShowGeneralOpinion = true;
            ShowHappinessBar = true;
            ShowApprovalBars = true;
            ShowSkills = true;
        }

        /// <summary>
        /// Calls the base cleanup first, then returns the pooled card so another panel can reuse
        /// it.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            MainManager.GlobalObjectPool.Release(Card);
        }

        /// <summary>
        /// The card receives ShowHappinessBar, ShowApprovalBars and ContrastCharacter as they stand
        /// at this call. UpdateContents does not touch the card, so changing those later needs
        /// another SetCharacter call.
        /// </summary>
        public void SetCharacter(CharacterView character, bool isLeft = true)
        {
            Character = character;
            IsLeft = isLeft;
            Card.SetCharacter(Character, feelings: null, showHappinessBar: ShowHappinessBar, showContrastCharacter: ShowApprovalBars, contrastCharacter: ContrastCharacter);
            UpdateContents();
        }

        /// <summary>
        /// Rebuilds every section from the stored character and the Show flags. Each section is
        /// explicitly shown or hidden, so a panel reused for a different character does not keep
        /// stale visibility.
        /// </summary>
        public override void UpdateContents()
        {
            // A null character deactivates the panel and skips all further work.
            if (Character == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            Name.SetText(LazyText.Get(Character.GetName(showSurname: false)));
            // The relationship line's container is reactivated on every refresh.
            RelationshipAge.gameObject.transform.parent.gameObject.SetActive(true);

            // For a character that is not visible, only the name remains. The relationship line
            // and all four labels are cleared by passing null.
            if (Character.IsVisible)
            {
                RelationshipAge.SetText(LazyText.Get(Character.VerbalisedKinRelationshipFromPC + ", Age: " + Character.AgeInYears + (Character.IsAlive ? string.Empty : " (dead)")));
                League.SetLeague(Character.League);
                Faction.SetFaction(Character.Faction);
                House.SetHouse(Character.House);
                StarSystem.SetStarSystem(Character.Location);
            }
            else
            {
                RelationshipAge.SetText(LazyText.Get(null));
                League.SetLeague(null);
                Faction.SetFaction(null);
                House.SetHouse(null);
                StarSystem.SetStarSystem(null);
            }

            // The states bar needs both its flag and a visible character, and is hidden through
            // its parent object.
            if (ShowTraitsStates && Character.IsVisible)
            {
                StatesBarControl.parentGameObject.SetActive(true);
                StatesBarControl.Set(Character);
            }
            else
            {
                StatesBarControl.parentGameObject.SetActive(false);
            }

            // General opinion and skills additionally require an adult character. A visible child
            // shows only the name, labels and states bar.
            if (ShowGeneralOpinion && Character.IsAdult && Character.IsVisible)
            {
                GeneralOpinionControl.gameObject.SetActive(true);
                GeneralOpinionControl.Set(Character, IsLeft);
            }
            else
            {
                GeneralOpinionControl.gameObject.SetActive(false);
            }

            if (ShowSkills && Character.IsAdult && Character.IsVisible)
            {
                SkillsLabel.ContainerObject.SetActive(true);
                SkillsBar.SetActive(true);

                // Only skills listed in VisibleSkills are written. A marker whose skill is missing
                // from the list keeps whatever text it had before.
                foreach (CharacterView.CharacterSkill skill in Character.VisibleSkills)
                {
                    // The tooltip reads as the skill name, the level in the zero-value colour, and
                    // a newline, followed by a blank line and the modifiers when there are any.
                    // The format "n0" drops decimals and adds group separators, so a level of 1500
                    // shows as 1,500 under an en-US culture.
                    LazyText tooltip = LazyText.Get(skill.Name + ": ").AppendInColor(UIFactory._ZeroValue, skill.Level.ToString("n0")).Append(Environment.NewLine);
                    if (!skill.Modifiers.IsEmpty)
                    {
                        tooltip.Append(Environment.NewLine, skill.Modifiers);
                    }

                    TextRenderer skillLevelText = null;

                    // Each skill name is checked against five fixed strings to select a score text
                    // and a marker. "Technology" routes to the Medical fields.
                    if (skill.Name == "Administration")
                    {
                        skillLevelText = AdministrationSkillScoreText;
                        // Marker tooltips are only set while the character is alive, but the score
                        // text is set either way.
                        if (Character.IsAlive)
                        {
                            TooltipController.SetTooltipText(AdminSkillMarker, tooltip);
                        }
                    }
                    if (skill.Name == "Military")
                    {
                        skillLevelText = MilitarySkillScoreText;
                        if (Character.IsAlive)
                        {
                            TooltipController.SetTooltipText(MilitarySkillMarker, tooltip);
                        }
                    }
                    if (skill.Name == "Security")
                    {
                        skillLevelText = SecuritySkillScoreText;
                        if (Character.IsAlive)
                        {
                            TooltipController.SetTooltipText(SecuritySkillMarker, tooltip);
                        }
                    }
                    if (skill.Name == "Diplomacy")
                    {
                        skillLevelText = DiplomacySkillScoreText;
                        if (Character.IsAlive)
                        {
                            TooltipController.SetTooltipText(DiplomacySkillMarker, tooltip);
                        }
                    }
                    if (skill.Name == "Technology")
                    {
                        skillLevelText = MedicalSkillScoreText;
                        if (Character.IsAlive)
                        {
                            TooltipController.SetTooltipText(MedicalSkillMarker, tooltip);
                        }
                    }

                    // The level is written in white, using the same "n0" formatting as the
                    // tooltip.
                    skillLevelText.SetText(LazyText.Get(skill.Level.ToString("n0")), Color.white);
                }
            }
            else
            {
                SkillsLabel.ContainerObject.SetActive(false);
                SkillsBar.SetActive(false);
            }

            // The contact icon is shown only in debug mode, and never on the player character's
            // own panel.
            if (Character.IsPlayerCharacter || GameManager.Game.Debug.IsDebugMode == false)
            {
                ContactLevelImage.gameObject.SetActive(false);
            }
            else
            {
                ContactLevelImage.gameObject.SetActive(true);
                ContactLevel? contactLevel = Character.ContactFromPC;
                // A missing contact level is shown the same way as Lowest. Each branch sets a
                // matching sprite and a tooltip that differs only in the level name.
                if (contactLevel == null || contactLevel == ContactLevel.Lowest)
                {
                    ContactLevelImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("contact_lowest"));
                    TooltipController.SetTooltipText(ContactLevelImage.gameObject, LazyText.Get(
                        $"Contact Level: <v>Lowest</v>" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Contact is a measure of how frequently you think about, talk about, or interact directly with this character." +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"You will have more empathy with characters that you have a higher contact with."));
                }
                else if (contactLevel == ContactLevel.Low)
                {
                    ContactLevelImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("contact_low"));
                    TooltipController.SetTooltipText(ContactLevelImage.gameObject, LazyText.Get(
                        $"Contact Level: <v>Low</v>" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Contact is a measure of how frequently you think about, talk about, or interact directly with this character." +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"You will have more empathy with characters that you have a higher contact with."));
                }
                else if (contactLevel == ContactLevel.Medium)
                {
                    ContactLevelImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("contact_medium"));
                    TooltipController.SetTooltipText(ContactLevelImage.gameObject, LazyText.Get(
                        $"Contact Level: <v>Medium</v>" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Contact is a measure of how frequently you think about, talk about, or interact directly with this character." +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"You will have more empathy with characters that you have a higher contact with."));
                }
                else if (contactLevel == ContactLevel.High)
                {
                    ContactLevelImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("contact_high"));
                    TooltipController.SetTooltipText(ContactLevelImage.gameObject, LazyText.Get(
                        $"Contact Level: <v>High</v>" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Contact is a measure of how frequently you think about, talk about, or interact directly with this character." +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"You will have more empathy with characters that you have a higher contact with."));
                }
                else if (contactLevel == ContactLevel.Highest)
                {
                    ContactLevelImage.SetConcise(Color.white, MainManager.ResourceManager.GetImage("contact_highest"));
                    TooltipController.SetTooltipText(ContactLevelImage.gameObject, LazyText.Get(
                        $"Contact Level: <v>Highest</v>" +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"Contact is a measure of how frequently you think about, talk about, or interact directly with this character." +
                        $"{Environment.NewLine}{Environment.NewLine}" +
                        $"You will have more empathy with characters that you have a higher contact with."));
                }
            }
        }

        /// <summary>
        /// Builds a 24-pixel-high row holding a fixed 24×24 icon and a small left-aligned score
        /// text. It returns the row so tooltips can attach to the whole marker, and hands back the
        /// score text through the out parameter.
        /// </summary>
        private GameObject AddSkillMarker(GameObject parent, string iconID, out TextRenderer scoreText)
        {
            GameObject skillMarker = UIFactory.CreateEmpty("Skill Marker", parent);
            skillMarker.AddComponent<HorizontalLayoutGroup>();
            skillMarker.AddComponent<LayoutElement>().SetConcise(24f, 24f, 124f, 24f, 0f, 0f);

            Image icon = UIFactory.CreateWithComponent<Image>(skillMarker);
            icon.gameObject.AddComponent<LayoutElement>().SetConcise(24f, 24f, 24f, 24f, 0f, 0f);
            UIFactory.SetPositionInFixedParent(icon.gameObject, new Rect(0f, 0f, 24f, 24f));
            // The sprite is looked up by iconID, so the caller's icon string decides the image.
            icon.sprite = MainManager.ResourceManager.GetImage(iconID);

            scoreText = TextRenderer.CreateWithinContainer(skillMarker);
            scoreText.ContainerLayoutElement.SetConcise(0f, 24f, 100f, 24f, 0f, 0f);
            // Called from Awake, so no GameManager is available and null is passed. The 6-pixel
            // left margin set next separates the number from the icon.
            scoreText.InitializeTextRenderer(null, TextType.SmallText, TextAlignmentOptions.Left);
            scoreText.margin = new Vector4(6f, 0f, 0f, 0f);

            return skillMarker;
        }
    }
}
