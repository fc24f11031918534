/*
 * Shows every secret the galaxy view lists as known, in a scrolling window with one fixed-height
 * row per secret. UpdateContents copies the known secrets into SecretList and reloads the list
 * view, which then calls back through the IListViewController methods to get the item count and
 * cell size and to create, fill and release cells. Cells are SecretItem objects taken from and
 * returned to the global object pool, so one row object is reused for different secrets and must
 * reset itself fully in InitializeSecretRow. Each SecretItem stacks a difficulty line, the
 * secret's text box and a strip of perpetrator cards followed by victim cards.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class AllKnownSecretsPanelController : TopLevelWindowController, IListViewController
{
    private static readonly Vector2 Size = new Vector2(600, 720);

    /// <summary>
    /// Built once in Awake and sized to the content area again whenever the window's rect changes.
    /// </summary>
    private ListViewController SecretListView;
    /// <summary>
    /// Snapshot taken by UpdateContents; the list view callbacks index into it, so it has to be
    /// filled before the list view asks for items.
    /// </summary>
    private List<SecretView> SecretList;

    /// <summary>
    /// Width 570 and height SecretItem.CellHeight, which works out to 40 + 44 + 18 + 2 = 104.
    /// </summary>
    private static readonly Vector2 CellSize = new Vector2(570, SecretItem.CellHeight);

    public AllKnownSecretsPanelController() { }

    protected override void Awake()
    {
        base.Awake();

        IsDarkBackground = true;
        SetTitle("All Known Secrets");

        // The list view is created before the window size is set, and
        // OnRectTransformDimensionsChange applies this same rect again so the list follows later
        // resizes.
        SecretListView = ListViewController.Create(Content);
        UIFactory.SetPositionInFixedParent(SecretListView.gameObject,
            new Rect(0, 0, ContentSize.x + Margin.z, ContentSize.y));
        // Registers this panel as the data source, so ReloadData calls back into the methods
        // below.
        SecretListView.InitializeListViewController(this);

        UIFactory.SetSize(gameObject, Size);
    }

    public void InitializeAllKnownSecretsPanelController(GameManager gameManager)
    {
        InitializeTopLevelWindowController(gameManager, null, WindowBackgroundController.ShadowType.Normal, WindowBackgroundController.SigilType.Normal, true, WindowController.HeaderType.Window, true, false);
    }

    public override void UpdateContents()
    {
        base.UpdateContents();

        // ToList takes a copy, so the rows keep matching the count that ReloadData sees even if
        // the known secrets change before the next update.
        SecretList = GameManager.Game.GalaxyView.KnownSecrets.ToList();

        SecretListView.ReloadData();
    }

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();

        UIFactory.SetPositionInFixedParent(SecretListView.gameObject,
            new Rect(0, 0, ContentSize.x + Margin.z, ContentSize.y));
    }

    public int GetNumItems()
    {
        // Uses the snapshot from the last UpdateContents call, not the live known secrets.
        return SecretList.Count;
    }

    public Vector2 GetCellSize()
    {
        // Reports 570 by 102, two units less than the 104 that SecretItem uses for its own height.
        return new Vector2(CellSize.x, CellSize.y - 2);
    }
    public string GetCellType(int index)
    {
        // Only one cell type is reported, which is why CreateCell ignores its argument.
        return "Default";
    }

    public ExtendedBehaviour CreateCell(string cellType)
    {
        // Pooled items keep their child objects and card list between uses, so InitializeSecretRow
        // has to reset whatever an earlier secret left behind.
        return MainManager.GlobalObjectPool.Get<SecretItem>();
    }

    /// <summary>
    /// The cast holds because CreateCell only ever returns SecretItem.
    /// </summary>
    public void UpdateCell(int index, ExtendedBehaviour cell)
    {
        (cell as SecretItem).InitializeSecretRow(GameManager, SecretList[index]);
    }

    public void DestroyCell(ExtendedBehaviour cell)
    {
        // Hands the row back to the pool rather than destroying it, so a later CreateCell may get
        // it again.
        MainManager.GlobalObjectPool.Release(cell as PooledBehaviour);
    }

    /// <summary>
    /// Lays out one row as a line of small character cards, one per perpetrator, with the secret
    /// summary text to their right.
    /// </summary>
    private class SecretRow : PooledBehaviour
    {
        private List<CharacterCardController> CharacterCardList;

        private TextRenderer Text;

        public SecretRow() { }

        private void Awake()
        {
            name = "Secret Row (Uninitialized)";

            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            UIFactory.SetSize(gameObject, CellSize.x, CellSize.y);
            UIFactory.AddBorder(gameObject);

            gameObject.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 1.0f);

            CharacterCardList = new List<CharacterCardController>();

            Text = TextRenderer.CreateWithinContainer(gameObject);
            // The 2-unit margin on every side keeps the text off the border added in Awake.
            Text.margin = new Vector4(2, 2, 2, 2);
        }

        public void InitializeSecretRow(GameManager gameManager, SecretView secretView)
        {
            // Cards from the previous secret go back to the pool first, so a reused row never
            // shows stale perpetrators.
            foreach (CharacterCardController characterCard in CharacterCardList)
            {
                MainManager.GlobalObjectPool.Release(characterCard);
            }
            CharacterCardList.Clear();

            foreach (CharacterView character in secretView.Perpetrators)
            {
                CharacterCardList.Add(MainManager.GlobalObjectPool.Get<CharacterCardController>(gameObject));
            }

            List<CharacterView> characters = secretView.Perpetrators.ToList();
            // The card list and the characters list were both filled from Perpetrators, so index i
            // refers to the same character in each.
            for (int i = 0; i < CharacterCardList.Count; ++i)
            {
                // Each card is 44 wide, starting at x = 2, so the third card (i = 2) starts at x =
                // 90.
                UIFactory.SetPositionInFixedParent(CharacterCardList[i].gameObject,
                    new Rect(2 + i * 44, 2, 44, 32));
                CharacterCardList[i].InitializeCharacterCardController(
                    gameManager, true, true, true, true);
                CharacterCardList[i].SetCharacter(characters[i], null, 0, null);
            }

            // The text starts 2 units after the last card and stops 2 units short of the cell's
            // right edge. With 2 cards it starts at x = 92 and is 476 wide, ending at 568.
            UIFactory.SetPositionInFixedParent(Text.ContainerObject,
                new Rect(4 + CharacterCardList.Count * 44, 2, CellSize.x - 6 - CharacterCardList.Count * 44, 32));
            Text.InitializeTextRenderer(gameManager, TextType.Body, TMPro.TextAlignmentOptions.TopLeft, secretView.Summary, TextLinkMode.Active, null);

            name = "Secret Row (Initialized)";
        }
    }

    /// <summary>
    /// The row the list view actually shows: an icon, a difficulty indicator and a chance line at
    /// the top, the secret text box in the middle, and character cards along the bottom.
    /// </summary>
    private class SecretItem : PooledBehaviour
    {
        private static readonly Vector2 SecretTextMargin = new Vector2(6, 4);
        /// <summary>
        /// 36 plus 4 above and 4 below, which gives 44.
        /// </summary>
        private static readonly float SecretTextHeight = (36 + SecretTextMargin.y * 2);
        private static readonly Vector2 Spacing = new Vector2(4, 2);
        public const float CardHeight = 40.0f;
        public const float DataTextHeight = 18.0f;
        /// <summary>
        /// The bands stack top to bottom as 18 data, 44 secret text, 2 spacing and 40 cards, for a
        /// total of 104.
        /// </summary>
        public static readonly float CellHeight = CardHeight + SecretTextHeight + DataTextHeight + Spacing.y;
        /// <summary>
        /// The card width comes from the card controller's aspect ratio, so a card's width moves
        /// with the fixed 40 height.
        /// </summary>
        private static readonly Vector2 CardSize = new Vector2(RevisedCharacterCardController.AspectRatio * CardHeight, CardHeight);

        public const float SpacingPerpetratorVictim = 30.0f;
        public const float ChanceTextWidth = 50.0f;
        public const float IndicatorTextWidth = 70.0f;
        public const float IndicatorTextLeftMargin = 6.0f;
        public const float IconMargin = 1.0f;
        public const float IconHeight = 16.0f;

        /// <summary>
        /// Kept as a field because the card positions are measured from its bottom edge (yMax = 18
        /// + 44 = 62).
        /// </summary>
        private Rect SecretTextRect;

        private GameManager GameManager;
        /// <summary>
        /// Grows on demand and is never shrunk. Cards beyond the current secret's needs are
        /// deactivated rather than removed.
        /// </summary>
        private List<RevisedCharacterCardController> CardList = new List<RevisedCharacterCardController>();
        private TextRenderer SecretText;
        private TextRenderer IndicatorText;
        private TextRenderer ChanceText;

        public SecretItem() { }

        private void Awake()
        {
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            UIFactory.SetSize(gameObject, CellSize.x, CellSize.y);

            // Icon
            Rect textIconRect = new Rect(CellSize.x - ChanceTextWidth - IndicatorTextWidth - IconHeight, IconMargin,
                IconHeight, IconHeight);
            Image textIcon = UIFactory.CreateWithComponent<Image>(gameObject);
            textIcon.sprite = MainManager.ResourceManager.GetImage("icon_investigator");
            UIFactory.SetPositionInFixedParent(textIcon.gameObject, textIconRect);

            // Difficulty indicator
            Rect indicatorTextRect = new Rect(textIconRect.xMax, 0, IndicatorTextWidth, DataTextHeight);
            IndicatorText = TextRenderer.CreateWithinContainer(gameObject);
            UIFactory.SetPositionInFixedParent(IndicatorText.ContainerObject, indicatorTextRect);

            // Chance text
            Rect chanceTextRect = new Rect(indicatorTextRect.xMax, 0, ChanceTextWidth, DataTextHeight);
            ChanceText = TextRenderer.CreateWithinContainer(gameObject);
            UIFactory.SetPositionInFixedParent(ChanceText.ContainerObject, chanceTextRect);

            // Secret
            SecretTextRect = new Rect(0, DataTextHeight, CellSize.x, SecretTextHeight);
            Image secretTextBox = UIFactory.CreateWithComponent<Image>(gameObject);
            UIFactory.SetPositionInFixedParent(secretTextBox.gameObject, SecretTextRect);
            secretTextBox.color = ColorLibrary.TextBox.ToColor();
            // Created after the background box so it is a later sibling and draws on top of it.
            SecretText = TextRenderer.CreateWithinContainer(gameObject);
            UIFactory.SetPositionInFixedParent(SecretText.ContainerObject, SecretTextRect);
        }

        public void InitializeSecretRow(GameManager gameManager, SecretView secret)
        {
            GameManager = gameManager;

            // Re-initialized on every use because the pooled item may previously have shown
            // another secret.
            IndicatorText.InitializeTextRenderer(gameManager, TextType.Help, TMPro.TextAlignmentOptions.Left);
            IndicatorText.margin = new Vector4(IndicatorTextLeftMargin, 0, 0, 0);
            ChanceText.InitializeTextRenderer(gameManager, TextType.Help, TMPro.TextAlignmentOptions.Right);
            SecretText.InitializeTextRenderer(gameManager, TextType.Help, TMPro.TextAlignmentOptions.TopLeft);
            SecretText.margin = new Vector4(SecretTextMargin.x, SecretTextMargin.y, SecretTextMargin.x, SecretTextMargin.y);

            // Perpetrator cards fill CardList from index 0, then victim cards continue from the
            // index equal to the perpetrator count.
            SetPerpetratorCards(secret);

            SetVictimCards(secret);

            // Hides any cards left over from an earlier, larger secret. For example, with 5 cards
            // kept from before and a secret with 2 perpetrators and 1 victim, cards 3 and 4 are
            // switched off.
            for (int i = secret.Perpetrators.Count() + secret.Victims.Count(); i < CardList.Count; ++i)
            {
                CardList[i].gameObject.SetActive(false);
            }

            SecretText.SetText(LazyText.Get(secret));

            SetIndicatorText(secret);

            SetChanceText(secret);
        }

        private void SetPerpetratorCards(SecretView secret)
        {
            // Extract all perpetrators in this secret
            int index = 0;
            foreach (CharacterView character in secret.Perpetrators)
            {
                // Cards sit at y = 62 + 2 = 64 and are 40 high, so they fill the cell down to its
                // 104 height.
                Rect rect = new Rect(index * (CardSize.x + Spacing.x), SecretTextRect.yMax + Spacing.y, CardSize.x, CardSize.y);

                // A card is only created when the list is too short for this index, so existing
                // cards are reused.
                if (CardList.Count <= index)
                {
                    CardList.Add(UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject));
                }

                CardList[index].InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
                UIFactory.SetPositionInFixedParent(CardList[index].gameObject, rect);
                // Activated explicitly because an earlier use may have hidden this card in the
                // leftover loop.
                CardList[index].gameObject.SetActive(true);
                CardList[index].Set(character, null, null);

                index += 1;
            }
        }

        private void SetVictimCards(SecretView secret)
        {
            // Extract all victims in this secret
            int indexPos = secret.Perpetrators.Count();
            // Victims start after all the perpetrator slots plus a fixed 30-unit gap, which keeps
            // the two groups visually apart.
            float startPos = secret.Perpetrators.Count() * (CardSize.x + Spacing.x) + SpacingPerpetratorVictim;
            int index = 0;
            foreach (CharacterView character in secret.Victims)
            {
                Rect rect = new Rect(startPos + index * (CardSize.x + Spacing.x), SecretTextRect.yMax + Spacing.y, CardSize.x, CardSize.y);

                // The card index is offset by the perpetrator count so victims never overwrite
                // perpetrator cards.
                if (CardList.Count <= index + indexPos)
                {
                    CardList.Add(UIFactory.CreateWithComponent<RevisedCharacterCardController>(gameObject));
                }

                CardList[index + indexPos].InitializeRevisedCharacterCardController(GameManager, true, true, true, true, false);
                UIFactory.SetPositionInFixedParent(CardList[index + indexPos].gameObject, rect);
                CardList[index + indexPos].gameObject.SetActive(true);
                CardList[index + indexPos].Set(character, null, null);

                index += 1;
            }
        }

        private void SetIndicatorText(SecretView secret)
        {
            LazyText indicatorText = LazyText.Get();
            // The description text describes the indicator. When the secret has difficulty rules,
            // they are appended after a blank line.
            LazyText discoveryDifficulty = LazyText.Get("Rough indicator of how difficult this secret is to get discovered");
            LazyText rules = secret.DifficultyRules;
            if (rules != null)
            {
                discoveryDifficulty.Append(Environment.NewLine + Environment.NewLine, rules);
            }
            // The visible text is the effective difficulty's own text, and the description built
            // above is passed alongside it as the element's second argument.
            indicatorText.Append(new SimpleTextElement(secret.EffectiveDiscoveryDifficulty.Text, discoveryDifficulty));
            IndicatorText.SetText(indicatorText);
        }

        private void SetChanceText(SecretView secret)
        {
            // The text is already prepared on the secret view, so it is shown as given.
            ChanceText.SetText(secret.ChanceText);
        }
    }
}
