/*
 * Builds the starting-character panel inside a 466 by 392 area. It holds a name label and input, a
 * randomize button, a portrait view, fourteen rows of left/right arrow controls and a title, all
 * at fixed rects. Awake creates and wires the widgets, and each arrow click changes the shared
 * DynamicPortrait in Portrait and then has the portrait controller redraw it. Color choices are
 * stored as indexes and clamped by their setters, so stepping past either end of a list stays put.
 * The house, costume and skin lists are built once in the static constructor; the hair and eye
 * lists come from their color sets. NewGame swaps in a fresh portrait, reapplies the house color
 * and randomizes every feature and the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine;
using UnityEngine;
using Telmetra.StarDynasties.Engine.Appearance;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using Telmetra.StarDynasties.Engine.Text;
using TMPro;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Simulation.Appearance;

// Used to set the player's starting portrait, gender and name.
class PortraitSelector : ExtendedBehaviour
    {
        /// <summary>
        /// Layout sizes. The name label and name input each take half the portrait width less half
        /// a gap: 160 - 3 = 157. The name row (157 + 6 + 157 + 6 + 140) therefore spans the same
        /// 466 as Size.x.
        /// </summary>
        private static readonly Vector2 PortraitSize = new Vector2(320, 320);
        private static readonly Vector2 Spacing = new Vector2(6, 4);
        private static readonly Vector2 LabelSpacing = new Vector2(6, 2);
        private static readonly Vector2 TitleSize = new Vector2(PortraitSize.x, 32);
        private static readonly Vector2 NameInputSize = new Vector2(PortraitSize.x * 0.5f - Spacing.x * 0.5f, 32);
        private static readonly Vector2 NameLabelSize = new Vector2(PortraitSize.x * 0.5f - Spacing.x * 0.5f, 32);
        private static readonly Vector2 RandomizeButtonSize = new Vector2(PortraitSelectorLabel.Size.x, 32);
        /// <summary>
        /// Whole panel: 320 + 6 + 140 = 466 wide, and 320 + 32 + 32 + 2 * 4 = 392 tall.
        /// </summary>
        public static readonly Vector2 Size = new Vector2(PortraitSize.x + Spacing.x + PortraitSelectorLabel.Size.x, PortraitSize.y + TitleSize.y + NameInputSize.y + Spacing.y * 2);

        /// <summary>
        /// NewGame replaces this object. The arrow handlers read this field each time they run, so
        /// they act on whichever instance is current.
        /// </summary>
        public DynamicPortrait Portrait = new DynamicPortrait();
        /// <summary>
        /// One generator feeds every random choice, including the costume color pick and the name
        /// generator.
        /// </summary>
        private readonly System.Random Random = new System.Random();

        private readonly List<PortraitSelectorLabel> LabelList = new List<PortraitSelectorLabel>();

        private TextRenderer NameLabelTextRenderer;
        private InputFieldController NameInputField;
        private TextStyledButtonController RandomizeButton;
        private PortraitController PortraitController;
        private TextRenderer TitleTextRenderer;

        /// <summary>
        /// Reads straight from the input field, so it is only usable after Awake has created
        /// NameInputField.
        /// </summary>
        public string Name { get { return NameInputField.Text; } }

        /// <summary>
        /// Raised through NameInputField_ValueChanged whenever the name input reports a change.
        /// </summary>
        public event Action NameChanged;

        /// <summary>
        /// Filled once in the static constructor; HouseColorList gives other code a read-only view
        /// of it.
        /// </summary>
        private static readonly List<RGBColor> _HouseColorList = new List<RGBColor>();
        public static readonly IList<RGBColor> HouseColorList = _HouseColorList.AsReadOnly();

        private static readonly List<RGBColor> CostumeColorList = new List<RGBColor>();

        /// <summary>
        /// Index of the mid gray (135, 135, 135) in CostumeColorList. With R outermost and B
        /// innermost it works out to 1 * 9 + 1 * 3 + 1 = 13.
        /// </summary>
        private static readonly int BaseCostumeColorID; // Initialized in static constructor.

        /// <summary>
        /// One skin preset. SetSkinColor copies H, S and V into the portrait's hue shift, dark
        /// contrast and value shift respectively.
        /// </summary>
        private struct SkinConfig
        {
            public float H, S, V;
            public SkinConfig(float h, float s, float v) { H = h; S = s; V = v; }
        }

        private static readonly List<SkinConfig> SkinConfigList = new List<SkinConfig>();

        static PortraitSelector()
        {
            // Map HouseColorList & CostumeColorList
            for (int R = 25; R <= 255; R += 110)
            {
                // R, G and B each take 25, 135 and 245, because the next step, 355, exceeds 255.
                // That gives 27 combinations, and every one of them goes into CostumeColorList.
                for (int G = 25; G <= 255; G += 110)
                {
                    for (int B = 25; B <= 255; B += 110)
                    {
                        // The summed pairwise differences equal twice the max-min spread. The
                        // three grays score 0 and every other combination scores at least 220, so
                        // the house list gets the 24 non-gray colors.
                        if (Math.Abs(R - G) + Math.Abs(R - B) + Math.Abs(G - B) >= 100)
                        {
                            _HouseColorList.Add(new RGBColor(R, G, B, 255));
                        }

                        CostumeColorList.Add(new RGBColor(R, G, B, 255));

                        if (R == 135 && G == 135 && B == 135) BaseCostumeColorID = CostumeColorList.Count - 1;
                    }
                }
            }

            // Map SkinConfigList
            for (float H = 1; H >= -0.1f; H -= 0.5f)
            {
                // Each loop steps by 0.5 through three values: 1, 0.5, 0 for the descending loops
                // and 0, 0.5, 1 for this one. The -0.1 and 1.1 bounds keep the end values 0 and 1
                // inside the loop, giving 3 * 3 * 3 = 27 presets.
                for (float S = 0; S <= 1.1f; S += 0.5f)
                {
                    for (float V = 1; V >= -0.1f; V -= 0.5f)
                    {
                        SkinConfigList.Add(new SkinConfig(V, H, S));
                    }
                }
            }
        }


        /// <summary>
        /// Order matters because each rect is derived from an earlier one. The name row sits at y
        /// 0, the portrait one gap after it at y 36, the arrow rows beside the portrait, and the
        /// title after the portrait.
        /// </summary>
        private void Awake()
        {
            name = "Portrait Selector";

            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }


            /* Name Label */
            NameLabelTextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));
            NameLabelTextRenderer.InitializeTextRenderer(null, TextType.ResourceText, TextAlignmentOptions.Left, LazyText.Get("Name"), TextLinkMode.Inactive, null, null, true);
            NameLabelTextRenderer.margin = new Vector4(4, 4, 4, 4);

            Rect nameLabelRect = new Rect(0f, 0f, NameLabelSize.x, NameLabelSize.y);
            UIFactory.SetPositionInFixedParent(NameLabelTextRenderer.ContainerObject, nameLabelRect);

            /* Name Input */
            NameInputField = InputFieldController.Create(gameObject);
            NameInputField.ValueChanged += NameInputField_ValueChanged;

            // Starts one gap past the label: 157 + 6 = 163.
            Rect nameInputRect = new Rect(nameLabelRect.xMax + Spacing.x, nameLabelRect.yMin, NameInputSize.x, NameInputSize.y);
            UIFactory.SetPositionInFixedParent(NameInputField.gameObject, nameInputRect);
            NameInputField.RestyleMenu();


            RandomizeButton = UIFactory.CreateWithComponent<TextStyledButtonController>(gameObject);

            // Third element of the name row, at x 163 + 157 + 6 = 326. The arrow rows start at the
            // same x.
            Rect randomizeButtonRect = new Rect(nameInputRect.xMax + Spacing.x, nameLabelRect.yMin, RandomizeButtonSize.x, RandomizeButtonSize.y);
            UIFactory.SetPositionInFixedParent(RandomizeButton.gameObject, randomizeButtonRect);
            RandomizeButton.Text = "RANDOMIZE";
            RandomizeButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
            // A click rerolls every feature and also replaces the typed name.
            RandomizeButton.Clicked += RandomizeButton_Clicked;

            // The controller sits in its own empty container. It stretches to fill that container,
            // and the container is what gets placed at portraitRect.
            var portraitControllerObject = UIFactory.CreateEmpty(gameObject);
            PortraitController = UIFactory.CreateWithComponent<PortraitController>(portraitControllerObject);
            PortraitController.InitializePortraitController();
            UIFactory.SetCustomStretch(PortraitController.gameObject, 0f, 0f, 1f, 1f);
            // Binds the initial portrait; after NewGame swaps the object, Randomize rebinds it.
            PortraitController.SetPortrait(Portrait, null);

            Rect portraitRect = new Rect(0f, nameLabelRect.yMax + Spacing.y, PortraitSize.x, PortraitSize.y);
            UIFactory.SetPositionInFixedParent(portraitControllerObject, portraitRect);

            /* Portrait Controls */
            Rect labelContainerRect = new Rect(portraitRect.xMax + Spacing.x, portraitRect.yMin - Spacing.y + 14, 0, 0);
            // Rows start beside the portrait at x 326 and y 36 - 4 + 14 = 46. AddLabel advances
            // yMin by 20 per row, so the fourteen rows span 280 units.
            AddLabel("Accessory", () => Portrait.AccessoryID -= 1, () => Portrait.AccessoryID += 1, ref labelContainerRect);
            AddLabel("Cloth Color", () => ChangeCostumeColor(false), () => ChangeCostumeColor(true), ref labelContainerRect);
            AddLabel("Clothing", () => Portrait.CostumeID -= 1, () => Portrait.CostumeID += 1, ref labelContainerRect);
            AddLabel("Mouth", () => Portrait.MouthID -= 1, () => Portrait.MouthID += 1, ref labelContainerRect);
            AddLabel("Nose", () => Portrait.NoseID -= 1, () => Portrait.NoseID += 1, ref labelContainerRect);
            AddLabel("Eye Color", () => ChangeEyeColor(false), () => ChangeEyeColor(true), ref labelContainerRect);
            AddLabel("Eyes", () => Portrait.EyesID -= 1, () => Portrait.EyesID += 1, ref labelContainerRect);
            AddLabel("Eyebrows", () => Portrait.EyebrowsID -= 1, () => Portrait.EyebrowsID += 1, ref labelContainerRect);
            AddLabel("Hair Color", () => ChangeHairColor(false), () => ChangeHairColor(true), ref labelContainerRect);
            AddLabel("Hair", () => Portrait.HairID -= 1, () => Portrait.HairID += 1, ref labelContainerRect);
            AddLabel("Face", () => Portrait.FaceID -= 1, () => Portrait.FaceID += 1, ref labelContainerRect);
            // Direction and Sex have only two states, so both of their arrows get the same toggle.
            AddLabel("Direction", ToggleDirection, ToggleDirection, ref labelContainerRect);
            AddLabel("Skin Color", () => ChangeSkinColor(false), () => ChangeSkinColor(true), ref labelContainerRect);
            AddLabel("Sex", ToggleSex, ToggleSex, ref labelContainerRect);

            /* Title */
            TitleTextRenderer = TextRenderer.CreateWithinContainer(gameObject);
            TitleTextRenderer.InitializeTextRenderer(null, TextType.MenuTitle, TextAlignmentOptions.Left, LazyText.Get("STARTING CHARACTER"), TextLinkMode.Inactive, null, null, true);

            // Placed 2 units past the portrait, at 36 + 320 + 2 = 358. With its height of 32 it
            // ends at 390, inside the panel's 392.
            Rect titleRect = new Rect(0f, portraitRect.yMax + LabelSpacing.y, TitleSize.x, TitleSize.y);
            UIFactory.SetPositionInFixedParent(TitleTextRenderer.ContainerObject, titleRect);
        }

        private void NameInputField_ValueChanged(InputFieldController obj)
        {
            NameChanged?.Invoke();
        }

        private void RandomizeButton_Clicked(object sender, PointerEventData eventData)
        {
            Randomize();
        }

        /// <summary>
        /// Clamps to 0..23 for the 24 house colors, stores the index and applies the color as the
        /// costume highlight. No arrow handler reaches this method, so it triggers the redraw
        /// itself.
        /// </summary>
        public void SetHouseColor(int id)
        {
            HouseColorID = Math.Max(0, Math.Min(_HouseColorList.Count - 1, id));
            Portrait.CostumeHighlightColor = _HouseColorList[HouseColorID];
            PortraitController.UpdateContents();
        }

        // Initialize defaults and randomize stuff
        public void NewGame()
        {
            // The fresh portrait drops all earlier choices. Age and house rank are set only here;
            // Randomize leaves them alone.
            Portrait = new DynamicPortrait();
            Portrait.IsVisible = true;
            Portrait.AgeInYears = 45;
            Portrait.RankOfHouse = HouseType.King;
            // Steps the house index down one and clamps it. On a new selector 0 becomes -1 and
            // clamps back to 0; on later calls the index moves one lower. This also writes the
            // house color into the new portrait, which Randomize never sets.
            ChangeHouseColor(false);
            // Its final SetPortrait call binds the new Portrait to the controller.
            Randomize();
        }



        /// <summary>
        /// This class groups all the bits and pieces for a given portrait customization label together.
        /// </summary>
        private class PortraitSelectorLabel : ExtendedBehaviour
        {
            /// <summary>
            /// Row size matches its parts: a 96 label, a 2 gap, a 20 button, a 2 gap and a 20
            /// button, 96 + 2 + 20 + 2 + 20 = 140.
            /// </summary>
            public static readonly Vector2 Size = new Vector2(140, 20);
            public const int Spacing = 2;
            public const int Height = 20;
            public const int LabelWidth = 96;
            public const int ButtonWidth = 20;
            public TextRenderer TextRenderer { get; private set; }
            public IconStyledButtonController LeftButton { get; private set; }
            public IconStyledButtonController RightButton { get; private set; }


            private void Awake()
            {
                name = "Label";

                TextRenderer = TextRenderer.CreateWithinContainer(gameObject, new Color(0f, 0f, 0f, 0.5f));

                Rect labelTextRect = new Rect(0, 0, LabelWidth, Height);
                UIFactory.SetPositionInFixedParent(TextRenderer.ContainerObject, labelTextRect);

                TextRenderer.InitializeTextRenderer(null, TextType.ResourceText, TMPro.TextAlignmentOptions.Left);
                TextRenderer.margin = new Vector4(4, 0, 4, 0);

                LeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
                LeftButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"));
                LeftButton.Margin = 0;
                Rect leftButtonRect = new Rect(labelTextRect.xMax + Spacing, 0, ButtonWidth, Height);
                UIFactory.SetPositionInFixedParent(LeftButton.gameObject, leftButtonRect);
                LeftButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);

                RightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
                RightButton.Icon.SetConcise(new Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"));
                RightButton.Margin = 0;
                // The left arrow starts at 96 + 2 = 98 and the right arrow at 98 + 20 + 2 = 120,
                // so the row ends at 140.
                Rect rightButtonRect = new Rect(leftButtonRect.xMax + Spacing, 0, ButtonWidth, Height);
                UIFactory.SetPositionInFixedParent(RightButton.gameObject, rightButtonRect);
                RightButton.HighlightColor = new Color(1f, 0.5f, 0f, 1f);
            }
        }


        /// <summary>
        /// Creates one arrow row at labelContainerRect and then moves that rect down one row height
        /// for the next call, which is why the rect is passed by ref.
        /// </summary>
        void AddLabel(string text, Action leftClick, Action rightClick, ref Rect labelContainerRect)
        {
            var label = UIFactory.CreateWithComponent<PortraitSelectorLabel>(gameObject);
            // Relies on the label's Awake having created TextRenderer by the time
            // CreateWithComponent returns.
            label.TextRenderer.TextValueProvider = LazyText.Get(text);

            LabelList.Add(label);
            UIFactory.SetPositionInFixedParent(label.gameObject, labelContainerRect);

            // Each click runs its action first and then redraws, so an action only has to change
            // Portrait.
            label.LeftButton.Clicked += (s, e) => { leftClick(); PortraitController.UpdateContents(); };
            label.RightButton.Clicked += (s, e) => { rightClick(); PortraitController.UpdateContents(); };

            labelContainerRect.yMin += PortraitSelectorLabel.Size.y;
        }

        /// <summary>
        /// Each Next(max + 1) draws from 0 to max inclusive. Color picks go through the setters so
        /// the stored indexes stay in step with the portrait.
        /// </summary>
        private void Randomize()
        {
            // Sex is chosen first so the first name generated at the end matches it.
            Portrait.Sex = Random.Next(2) == 0 ? BiologicalSex.Male : BiologicalSex.Female;
            SetSkinColor(Random.Next(SkinConfigList.Count));
            // ID has the same two states that ToggleDirection flips between.
            Portrait.ID = Random.Next(2) == 0 ? 0 : 1;
            Portrait.FaceID = Random.Next(Portrait.MaxFaceID + 1);
            Portrait.HairID = Random.Next(Portrait.MaxHairID + 1);
            SetHairColor(Random.Next(HairColorSet.ColorList.Count));
            Portrait.EyebrowsID = Random.Next(Portrait.MaxEyebrowsID + 1);
            Portrait.EyesID = Random.Next(Portrait.MaxEyesID + 1);
            SetEyeColor(Random.Next(EyeColorSet.ColorList.Count));
            Portrait.NoseID = Random.Next(Portrait.MaxNoseID + 1);
            Portrait.MouthID = Random.Next(Portrait.MaxMouthID + 1);
            Portrait.CostumeID = Random.Next(Portrait.MaxCostumeID + 1);
            // Uses the portrait's own color pick, snapped to the nearest entry of
            // CostumeColorList.
            SetCostumeColorRandomly();
            Portrait.AccessoryID = Random.Next(Portrait.MaxAccessoryID + 1);
            // Rebinds the controller to Portrait, which matters after NewGame has replaced the
            // object.
            PortraitController.SetPortrait(Portrait, null);

            // Set name alongside randomizing portrait.
            NameInputField.Text = CharacterNameGenerator.GetFirstName(Random, Portrait.Sex) + " " + CharacterNameGenerator.GetLastName(Random);
        }

        /// <summary>
        /// Does not redraw by itself; the arrow handler in AddLabel calls UpdateContents right
        /// after.
        /// </summary>
        private void ToggleSex()
        {
            if (Portrait.Sex == BiologicalSex.Male) Portrait.Sex = BiologicalSex.Female;
            else Portrait.Sex = BiologicalSex.Male;
        }

        private void ToggleDirection()
        {
            // Flips between 0 and 1; any other value becomes 0.
            Portrait.ID = Portrait.ID == 0 ? 1 : 0;
            PortraitController.SetPortrait(Portrait, null);
        }

        private void ChangeHouseColor(bool incOrDec)
        {
            // Steps the index and then clamps it in SetHouseColor, so the house index stays within
            // 0..23.
            HouseColorID += incOrDec ? 1 : -1;
            SetHouseColor(HouseColorID);
        }

        private void ChangeCostumeColor(bool incOrDec)
        {
            // No wrap-around: at the last costume color, 26 + 1 = 27 clamps back to 26.
            CostumeColorID += incOrDec ? 1 : -1;
            SetCostumeColor(CostumeColorID);
        }

        private void SetCostumeColor(int id)
        {
            // With 27 costume colors, valid indexes are 0..26.
            CostumeColorID = Math.Max(0, Math.Min(CostumeColorList.Count - 1, id));
            Portrait.CostumeBaseColor = CostumeColorList[CostumeColorID];
        }


        private int HouseColorID;
        private int CostumeColorID;

        private void ChangeHairColor(bool incOrDec)
        {
            HairColorID += incOrDec ? 1 : -1;
            SetHairColor(HairColorID);
        }

        private void SetHairColor(int id)
        {
            // Clamped to the size of the hair color set, so the index stops at either end.
            HairColorID = Math.Max(0, Math.Min(HairColorSet.ColorList.Count - 1, id));
            Portrait.HairColor = HairColorSet.ColorList[HairColorID];
        }

        private int HairColorID;

        private void ChangeEyeColor(bool incOrDec)
        {
            EyeColorID += incOrDec ? 1 : -1;
            SetEyeColor(EyeColorID);
        }

        private void SetEyeColor(int id)
        {
            // Clamped to the size of the eye color set, so the index stops at either end.
            EyeColorID = Math.Max(0, Math.Min(EyeColorSet.ColorList.Count - 1, id));
            Portrait.IrisColor = EyeColorSet.ColorList[EyeColorID];
        }

        private int EyeColorID;

        private void ChangeSkinColor(bool incOrDec)
        {
            SkinColorID += incOrDec ? 1 : -1;
            SetSkinColor(SkinColorID);
        }

        private void SetSkinColor(int id)
        {
            // With 27 presets, valid indexes are 0..26.
            SkinColorID = Math.Max(0, Math.Min(SkinConfigList.Count - 1, id));
            Portrait.NormalizedSkinColor_HueShift = SkinConfigList[SkinColorID].H;
            Portrait.NormalizedSkinColor_DarkContrast = SkinConfigList[SkinColorID].S;
            Portrait.NormalizedSkinColor_ValueShift = SkinConfigList[SkinColorID].V;
        }

        private int SkinColorID;

        void SetCostumeColorRandomly()
        {
            var costumeOutfitColor = Portrait.PickCostumeColorIntelligently(new Probability(Random));

            // Finds the nearest match by summed absolute channel difference. For example, a pick
            // of (120, 140, 30) is 15 + 5 + 5 = 25 from (135, 135, 25), which is index 12.
            float currentMinDifference = float.MaxValue;
            int currentBestIndex = -1;
            for (int i = 0; i < CostumeColorList.Count; i++)
            {
                float currentDifference = Math.Abs(CostumeColorList[i].Red - costumeOutfitColor.Red) +
                                          Math.Abs(CostumeColorList[i].Green - costumeOutfitColor.Green) +
                                          Math.Abs(CostumeColorList[i].Blue - costumeOutfitColor.Blue);
                // Strict less-than keeps the earliest index on ties. The first finite difference
                // always beats float.MaxValue, so the -1 never reaches SetCostumeColor.
                if (currentDifference < currentMinDifference)
                {
                    currentMinDifference = currentDifference;
                    currentBestIndex = i;
                }
            }

            SetCostumeColor(currentBestIndex);
        }
    }
