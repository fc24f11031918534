/*
 * Builds a title-screen panel where the player sets up their house: a faction name field, a flag
 * preview with arrow buttons for colour and emblem, a house name field and a title. Awake creates
 * every widget, places each one by a fixed rectangle worked out from the static sizes, and
 * connects the arrow clicks to ChangeHouseColor and ChangeEmblem. Those methods clamp an index,
 * rebuild the flag and refresh the preview. NewGame creates the Config that the arrow handlers and
 * the preview read, so it has to be called before those buttons are used. The two name fields
 * follow the character's last name until the user edits them, and events report colour and name
 * changes to listeners.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.UI;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Simulation.Politics;
using Telmetra.StarDynasties.Engine.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine.Utility;
using System;

internal class HouseSelector : ExtendedBehaviour
{
    private TextRenderer TitleText;

    private TextRenderer HouseNameLabel;
    public InputFieldController HouseNameInput;
    private TextRenderer HouseEmblemLabel;
    private DomainCardBaseController HouseEmblem;
    private IconStyledButtonController HouseEmblemLeftButton;
    private IconStyledButtonController HouseEmblemRightButton;
    private IconStyledButtonController HouseColorLeftButton;
    private IconStyledButtonController HouseColorRightButton;
    private TextRenderer FactionNameLabel;
    public InputFieldController FactionNameInput;

    /// <summary>
    /// Each flag is set to true by an edit in its field. While a flag is false,
    /// OnCharacterLastNameChanged may overwrite that field.
    /// </summary>
    private bool IsHouseNameCustom;
    private bool IsFactionNameCustom;
    /// <summary>
    /// A random source owned by each selector. NewGame uses it to pick the starting colour and
    /// emblem, and OnCharacterLastNameChanged uses it to pick the faction name ending.
    /// </summary>
    private System.Random Random = new System.Random();

    static UnityEngine.Vector2 Spacing = new UnityEngine.Vector2(6, 4);
    static UnityEngine.Vector2 LabelSize = new UnityEngine.Vector2(64, 32);
    static UnityEngine.Vector2 InputSize = new UnityEngine.Vector2(192, 32);
    static UnityEngine.Vector2 EmblemButtonSpacing = new UnityEngine.Vector2(4, 4);
    static UnityEngine.Vector2 EmblemButtonSize = new UnityEngine.Vector2(24, 65);
    static UnityEngine.Vector2 EmblemSize = new UnityEngine.Vector2(134, 134);
    /// <summary>
    /// Static initializers run in textual order, so this line must stay below LabelSize, Spacing
    /// and InputSize, and Size must stay below it. The width is 64 + 6 + 192 = 262.
    /// </summary>
    static readonly UnityEngine.Vector2 TitleSize = new UnityEngine.Vector2(LabelSize.x + Spacing.x + InputSize.x, 32);
    /// <summary>
    /// Height is two input rows, the emblem, the title and three gaps: 32 * 2 + 134 + 32 + 4 * 3 =
    /// 242. This matches the layout in Awake, where the title ends at y = 242.
    /// </summary>
    public static UnityEngine.Vector2 Size = new UnityEngine.Vector2(LabelSize.x + Spacing.x + InputSize.x, InputSize.y * 2 + EmblemSize.y + TitleSize.y + Spacing.y * 3);

    private void Awake()
    {
        // Rows are stacked by increasing y: faction row at 0 to 32, colour buttons and emblem from
        // 36, house row at 174 to 206, title at 210 to 242. Each rectangle is derived from the one
        // before it, so changing a size constant shifts every later widget.
        FactionNameLabel = TextRenderer.CreateWithinContainer(gameObject, new UnityEngine.Color(0f, 0f, 0f, 0.5f));
        FactionNameLabel.InitializeTextRenderer(null, TextType.MenuSubHeader, TMPro.TextAlignmentOptions.Left, LazyText.Get("Faction"));
        FactionNameLabel.margin = new UnityEngine.Vector4(4f, 4f, 4f, 4f);
        UnityEngine.Rect factionNameLabelPosition = new UnityEngine.Rect(0, 0, LabelSize.x, LabelSize.y);
        UIFactory.SetPositionInFixedParent(FactionNameLabel.ContainerObject, factionNameLabelPosition);

        FactionNameInput = InputFieldController.Create(gameObject);
        FactionNameInput.RestyleMenu();
        UnityEngine.Rect factionNameInputPosition = new UnityEngine.Rect(
            factionNameLabelPosition.xMax + Spacing.x,
            factionNameLabelPosition.yMin, 
            InputSize.x, 
            InputSize.y);
        UIFactory.SetPositionInFixedParent(FactionNameInput.gameObject, factionNameInputPosition);
        FactionNameInput.ValueChanged += FactionNameInput_ValueChanged;

        HouseColorLeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseColorLeftButton.Icon.SetConcise(new UnityEngine.Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"));
        HouseColorLeftButton.Margin = 0f;
        // The x value 64 + 6 = 70 lines the arrow column up with the input fields rather than the
        // labels.
        UnityEngine.Rect houseColorLeftPosition = new UnityEngine.Rect(
            LabelSize.x + Spacing.x,
            factionNameLabelPosition.yMax + Spacing.y,
            EmblemButtonSize.x,
            EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseColorLeftButton.gameObject, houseColorLeftPosition);
        HouseColorLeftButton.HighlightColor = new UnityEngine.Color(1f, 0.5f, 0f, 1f);
        HouseColorLeftButton.Clicked += (s, e) =>
        {
            ChangeHouseColor(false);
        };

        HouseEmblem = UIFactory.CreateWithComponent<DomainCardBaseController>(gameObject);
        HouseEmblem.InitializeDomainCardBaseController();
        // The emblem starts at 70 + 24 + 4 = 98 and ends at 232. This leaves room for the
        // right-hand buttons at 236 to 260, inside the 262 width.
        UnityEngine.Rect houseEmblemPosition = new UnityEngine.Rect(
            houseColorLeftPosition.xMax + EmblemButtonSpacing.x,
            houseColorLeftPosition.yMin,
            EmblemSize.x,
            EmblemSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblem.gameObject, houseEmblemPosition);

        HouseColorRightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseColorRightButton.Icon.SetConcise(new UnityEngine.Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"));
        HouseColorRightButton.Margin = 0f;
        UnityEngine.Rect houseColorRightPosition = new UnityEngine.Rect(
            houseEmblemPosition.xMax + EmblemButtonSpacing.x,
            houseColorLeftPosition.yMin,
            EmblemButtonSize.x,
            EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseColorRightButton.gameObject, houseColorRightPosition);
        HouseColorRightButton.HighlightColor = new UnityEngine.Color(1f, 0.5f, 0f, 1f);
        HouseColorRightButton.Clicked += (s, e) =>
        {
            ChangeHouseColor(true);
        };

        HouseEmblemLeftButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseEmblemLeftButton.Icon.SetConcise(new UnityEngine.Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_back_button"));
        HouseEmblemLeftButton.Margin = 0f;
        // The emblem arrows sit under the colour arrows: 36 + 65 + 4 = 105, ending at 170. That is
        // the same bottom edge as the 134-high emblem starting at 36.
        UnityEngine.Rect houseEmblemLeftPosition = new UnityEngine.Rect(
            houseColorLeftPosition.xMin,
            houseColorLeftPosition.yMax + EmblemButtonSpacing.y,
            EmblemButtonSize.x,
            EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblemLeftButton.gameObject, houseEmblemLeftPosition);
        HouseEmblemLeftButton.HighlightColor = new UnityEngine.Color(1f, 0.5f, 0f, 1f);
        HouseEmblemLeftButton.Clicked += (s, e) =>
        {
            ChangeEmblem(false);
        };

        HouseEmblemRightButton = UIFactory.CreateWithComponent<IconStyledButtonController>(gameObject);
        HouseEmblemRightButton.Icon.SetConcise(new UnityEngine.Color(1f, 0.5f, 0f, 0.5f), MainManager.ResourceManager.GetImage("window_forward_button"));
        HouseEmblemRightButton.Margin = 0f;
        UnityEngine.Rect houseEmblemRightPosition = new UnityEngine.Rect(
            houseColorRightPosition.xMin,
            houseColorLeftPosition.yMax + EmblemButtonSpacing.y,
            EmblemButtonSize.x,
            EmblemButtonSize.y);
        UIFactory.SetPositionInFixedParent(HouseEmblemRightButton.gameObject, houseEmblemRightPosition);
        HouseEmblemRightButton.HighlightColor = new UnityEngine.Color(1f, 0.5f, 0f, 1f);
        HouseEmblemRightButton.Clicked += (s, e) =>
        {
            ChangeEmblem(true);
        };

        HouseEmblemLabel = TextRenderer.CreateWithinContainer(gameObject, new UnityEngine.Color(0f, 0f, 0f, 0.5f));
        HouseEmblemLabel.InitializeTextRenderer(null, TextType.MenuSubHeader, TMPro.TextAlignmentOptions.Left, LazyText.Get("Emblem"));
        HouseEmblemLabel.margin = new UnityEngine.Vector4(4f, 4f, 4f, 4f);
        // The label spans the emblem's full height, so it covers both rows of arrow buttons.
        UnityEngine.Rect houseEmblemLabelPosition = new UnityEngine.Rect(0, houseEmblemPosition.yMin, LabelSize.x, houseEmblemPosition.height);
        UIFactory.SetPositionInFixedParent(HouseEmblemLabel.ContainerObject, houseEmblemLabelPosition);

        HouseNameLabel = TextRenderer.CreateWithinContainer(gameObject, new UnityEngine.Color(0f, 0f, 0f, 0.5f));
        HouseNameLabel.InitializeTextRenderer(null, TextType.MenuSubHeader, TMPro.TextAlignmentOptions.Left, LazyText.Get("House"));
        HouseNameLabel.margin = new UnityEngine.Vector4(4f, 4f, 4f, 4f);
        UnityEngine.Rect houseNameLabelPosition = new UnityEngine.Rect(0, houseEmblemPosition.yMax + Spacing.y, LabelSize.x, LabelSize.y);
        UIFactory.SetPositionInFixedParent(HouseNameLabel.ContainerObject, houseNameLabelPosition);

        HouseNameInput = InputFieldController.Create(gameObject);
        HouseNameInput.RestyleMenu();
        HouseNameInput.ValueChanged += HouseNameInput_ValueChanged;
        UnityEngine.Rect houseNameInputPosition = new UnityEngine.Rect(
            houseNameLabelPosition.xMax + Spacing.x,
            houseNameLabelPosition.yMin, 
            InputSize.x, 
            InputSize.y);
        UIFactory.SetPositionInFixedParent(HouseNameInput.gameObject, houseNameInputPosition);

        TitleText = TextRenderer.CreateWithinContainer(gameObject);
        TitleText.InitializeTextRenderer(null, TextType.MenuHeader, TMPro.TextAlignmentOptions.Left, LazyText.Get("PLAYER HOUSE"));
        // The title uses the full panel width, Size.x (262), and is placed last, at the largest y.
        UnityEngine.Rect titlePosition = new UnityEngine.Rect(0, houseNameLabelPosition.yMax + Spacing.y, Size.x, TitleSize.y);
        UIFactory.SetPositionInFixedParent(TitleText.ContainerObject, titlePosition);
    }

    /// <summary>
    /// Implements IDomainView so the preview card can render this setup. The house type is always
    /// Dynasty. The two IDs index PortraitSelector.HouseColorList and HouseFlag.EmblemIDList.
    /// </summary>
    internal class HouseConfig : IDomainView
    {
        public HouseFlag Flag { get; set; }
        public HouseType HouseType { get { return HouseType.Dynasty; } } 
        public int HouseColorID;
        public int EmblemID;
    }

    public HouseConfig Config { get; private set; }

    /// <summary>
    /// ColorChanged passes the new colour index. HouseOrFactionNameChanged is raised after either
    /// name field reports a change.
    /// </summary>
    public event Action<int> ColorChanged;
    public event Action HouseOrFactionNameChanged;

    public void NewGame()
    {
        Config = new HouseConfig();

        // Random.Next(n) returns a value from 0 to n - 1, or 0 when n is 0. Both lists therefore
        // need at least one entry, because index 0 is read on the next line.
        Config.HouseColorID = Random.Next(PortraitSelector.HouseColorList.Count);
        Config.EmblemID = Random.Next(HouseFlag.EmblemIDList.Count);
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);
        // The card is given this Config object once. Later colour and emblem changes rebuild
        // Config.Flag on the same object and call UpdateContents instead of calling Set again.
        HouseEmblem.Set(Config);
        
        // Clearing both flags lets the next last-name change fill in both fields again.
        IsHouseNameCustom = false;
        IsFactionNameCustom = false;

    }
    /// <summary>
    /// Any reported change marks the faction name as the user's own, so later last-name changes
    /// leave it alone.
    /// </summary>
    private void FactionNameInput_ValueChanged(InputFieldController obj)
    {
        IsFactionNameCustom = true;
        HouseOrFactionNameChanged?.Invoke();
    }

    private void HouseNameInput_ValueChanged(InputFieldController obj)
    {
        IsHouseNameCustom = true;
        HouseOrFactionNameChanged?.Invoke();
    }

    /// <summary>
    /// Rewrites only the fields the user has not edited. For example, with lastName "Vorn" the
    /// house field becomes "House Vorn" and the faction field becomes "the Vorn " plus a randomly
    /// chosen ending.
    /// </summary>
    public void OnCharacterLastNameChanged(string lastName)
    {
        if (!IsHouseNameCustom)
        {
            HouseNameInput.Text = "House " + lastName;
            // Sets the flag back to false after writing Text. If that write raised ValueChanged
            // and marked the field custom, this keeps the generated text replaceable.
            IsHouseNameCustom = false;
        }

        if (!IsFactionNameCustom)
        {
            // A new ending is drawn on every call, so an auto-filled faction name can change each
            // time the last name changes.
            FactionNameInput.Text = "the " + lastName + " " + FactionNameSet.FactionNameEndingList[Random.Next(FactionNameSet.FactionNameEndingList.Count)];
            IsFactionNameCustom = false;
        }
    }

    /// <summary>
    /// Moves the colour index one step and clamps it without wrapping. With 8 colours and index 7,
    /// stepping forward gives 8, which clamps back to 7. ColorChanged still fires even when the
    /// clamp leaves the index unchanged.
    /// </summary>
    private void ChangeHouseColor(bool incOrDec)
    {
        Config.HouseColorID += incOrDec ? 1 : -1;
        Config.HouseColorID = Math.Max(0, Math.Min(PortraitSelector.HouseColorList.Count - 1, Config.HouseColorID));

        // The flag is rebuilt with the new colour and the current emblem.
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);
        
        HouseEmblem.UpdateContents();

        ColorChanged?.Invoke(Config.HouseColorID);
    }

    /// <summary>
    /// The index may go out of range here; SetEmblem clamps it.
    /// </summary>
    private void ChangeEmblem(bool incOrDec)
    {
        Config.EmblemID += incOrDec ? 1 : -1;

        SetEmblem(Config.EmblemID);
    }

    /// <summary>
    /// Accepts any id and clamps it to the range 0 to EmblemIDList.Count - 1, so -1 becomes 0. It
    /// then rebuilds the flag with the current colour and refreshes the card. Unlike the colour
    /// path, it raises no event.
    /// </summary>
    private void SetEmblem(int id)
    {
        Config.EmblemID = Math.Max(0, Math.Min(HouseFlag.EmblemIDList.Count - 1, id));
        Config.Flag = new HouseFlag(PortraitSelector.HouseColorList[Config.HouseColorID], Config.EmblemID);
        HouseEmblem.UpdateContents();
    }
}
