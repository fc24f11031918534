// Stand-in for the Star Dynasties engine: the interface contracts' plain types (text styles, alignment, pointer, geometry).
namespace Telmetra.StarDynasties.Engine.UI
{
    /// <summary>The text styles the front-end maps to fonts and sizes.</summary>
    public enum TextType
    {
        BigBold, BigNonBold, Body, BodyHeadline, BodyHeadline2, BodyHeadline3, BodyText0, BodyText2, Bold, Button,
        ButtonLabel, ButtonSmall, ButtonText, ChoiceListItem, Content, Default, DefaultText, Dialogue,
        DisplayMonospaceTiny, DisplayTiny2, FactionName, FeedItemDescriptionShort, Generic, GenericBody, H2, H3, H4,
        H5, Header, HeaderNameFaded, Heading, Heading3, HeadingText, Help, HelpText, Hint, HyperLink, INTRO_PANEL,
        InspectionPanelTitle, Label, Large, LargeButton, LargeText, ListViewItemSingleLine, LongText, MapModeText,
        MenuHeader, MenuLabelSmall, MenuListLabel, MenuSubHeader, MenuTitle, MinorTableValue, Normal, NormalLabel,
        PageSubHeader, PanelText, PanelTitle, Paragrah, Paragraph, Positive, Regular, RegularBig1, RegularBold,
        RegularSmall, ResourceText, SectionHeader, Small, SmallBold, SmallLabel, SmallNonBold, SmallText,
        SmallTitle, Special, SpecialWidgetText, Standard, StrategicSystemLabel, Subheading, SubheadingText,
        TableHeader, Text, TextButton, Tiny, Title, TitleNormal, Tooltip, TooltipBody, TooltipContents,
        TooltipHeading, TooltipLabel, TooltipLight, TooltipMainText, TooltipMajorHeading, TooltipTitle, UI,
        UIBodyText, UIBoldMini, UIGeneral, UIGeneric, UIHeadingPrimary, UINormalMini, UI_BODY, UI_NORMAL, UI_SMALL,
        UpdateSummaryText, UpdateText, UpdateTitle, VERSION, Value, WindowCaption, WindowHeader, WindowTitle, World
    }

    public enum TextAdjustment { UpperLeft, Top, UpperRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public enum MouseButton { Left, Middle, Right }

    /// <summary>A click or hover as the engine sees it.</summary>
    public partial class PointerData
    {
        public MouseButton Button { get; set; }
        public int ClickCount { get; set; }
    }

    public readonly partial struct UIPoint
    {
        public UIPoint(float x, float y) { X = x; Y = y; }
        public float X { get; }
        public float Y { get; }
    }

    public readonly partial struct UISize
    {
        public UISize(float w, float h) { Width = w; Height = h; }
        public float Width { get; }
        public float Height { get; }
    }

    /// <summary>A rectangle from its top-left corner, in interface units.</summary>
    public readonly partial struct UIRect
    {
        public UIRect(float x, float y, float w, float h) { X = x; Y = y; Width = w; Height = h; }
        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }
}
