// Stand-in for the Star Dynasties engine: the contracts between the engine's interface logic (the sub-controllers, which
// decide what a panel shows) and the front-end's controls (the controllers, which show it).
using System;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI.Interfaces
{
    public partial interface IControlSubController { }

    public partial interface IControlController
    {
        UISize Size { get; }
        UIRect Rect { get; set; }
        event EventHandler<PointerData> Clicked;
        event EventHandler<PointerData> PointerEntered;
        void SetActive(bool isActive);
        void Release();
    }

    public partial interface IPanelSubController : IControlSubController { }

    public partial interface IPanelController : IControlController
    {
        void SetBorder(int width, RGBColor color);
        void SetBackgroundColor(RGBColor color);
        void SetTooltip(IControlController control, ViewBase entity);
        void SetTooltip(IControlController control, LazyText tooltipText);
        void ClearTooltip(IControlController control);
        IPanelController AddPanel(IPanelSubController subController, UIRect rect);
        IScrollablePanelController AddScrollablePanel(IScrollablePanelSubController subController, UIRect rect);
        ICharacterCardController AddCharacterCard(ICharacterCardSubController subController, UIRect rect);
        IEntityCardController AddEntityCard(IEntityCardSubController subController, UIRect rect);
        ICharacterRibbonController AddCharacterRibbon(ICharacterRibbonSubController subController, UIRect rect);
        ILabelController AddLabel(ILabelSubController subController, UIRect rect, TextType type, TextAdjustment adjustment);
        IImageController AddImage(IImageSubController subController, UIRect rect);
        IListController AddList(IListSubController subController, UIRect rect, float margin);
        IToggleController AddToggle(IToggleSubController subController, UIRect rect);
        ISliderController AddSlider(ISliderSubController subController, UIRect rect);
        IButtonController AddButton(IButtonSubController subController, UIRect rect);
    }

    public partial interface IScrollablePanelSubController : IPanelSubController { }

    public partial interface IScrollablePanelController : IPanelController
    {
        void SetContentSize(UISize size);
        void ShowHorizontalScrollBar(bool value);
        void ShowVerticalScrollBar(bool value);
        void SetPosition(float horizontal, float vertical);
    }

    /// <summary>The engine's part of an entity sub-panel: how many slots it takes, and its size once laid out.</summary>
    public partial interface IEntitySubPanelSubController : IPanelSubController
    {
        int NumSlots { get; }
        UISize Initialize(UISize drawArea);
        UISize Update(ViewBase entity);
    }

    public partial interface IEntitySubPanelController : IPanelController
    {
        void SetTitle(LazyText title, LazyText tooltip, string helpTopicID);
        void SetSubTitle(LazyText subTitle);
        void SetHelpText(LazyText helpText);
    }

    public partial interface ICharacterCardSubController : IControlSubController { }

    public partial interface ICharacterCardController : IControlController
    {
        void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime);
    }

    public partial interface IEntityCardSubController : IControlSubController { }

    public partial interface IEntityCardController : IControlController
    {
        void Set(EntityView entity, CharacterView contrastCharacter, WorldTime atTime);
    }

    public partial interface ICharacterRibbonSubController : IControlSubController { }

    public partial interface ICharacterRibbonController : IControlController
    {
        void ConfigureRibbon(params CharacterRibbonSection[] sections);
        void SetCharacter(CharacterView character, CharacterView contrastCharacter, WorldTime atTime);
        void SetText(LazyText text);
    }

    public partial interface ILabelSubController : IControlSubController { }

    public partial interface ILabelController : IControlController
    {
        bool IsUsingTruncatedLinksFix { set; }
        void SetText(LazyText text);
        void SetMargin(float left, float top, float right, float bottom);
        void SetColor(RGBColor color);
        float GetTextHeight();
    }

    public partial interface IImageSubController : IControlSubController { }

    public partial interface IImageController : IControlController
    {
        void SetImage(IImage image);
        void SetColor(RGBColor color);
    }

    /// <summary>The engine's part of a list: its items, their size and the kind of item (a list item sub-controller type) at each index.</summary>
    public partial interface IListSubController : IControlSubController
    {
        int NumItems { get; }
        UISize CellSize { get; }
        Type GetCellType(int index);
    }

    public partial interface IListController : IControlController
    {
        void ReloadData();
        float GetIndexOfTopRow();
        void ScrollToRow(float index);
    }

    public partial interface IListItemSubController : IPanelSubController
    {
        void Initialize(UISize cellSize);
        void Update(IListSubController listSubController, int cellIndex);
    }

    public partial interface IListItemController : IPanelController
    {
        void UpdateCell(IListSubController listSubController, int cellIndex);
    }

    public partial interface IToggleSubController : IControlSubController { }

    public partial interface IToggleController : IControlController
    {
        bool IsChecked { get; set; }
        event EventHandler<ToggleValueChangedEventArgs> ValueChanged;
        void SetText(LazyText text);
    }

    public partial interface ISliderSubController : IControlSubController { }

    public partial interface ISliderController : IControlController
    {
        bool WholeNumbers { get; set; }
        float MinValue { get; set; }
        float MaxValue { get; set; }
        float Value { get; set; }
        event EventHandler<SliderValueChangedEventArgs> ValueChanged;
    }

    public partial interface IButtonSubController : IControlSubController { }

    public partial interface IButtonController : IControlController
    {
        void Set(string text);
        void Set(LazyText text);
        void ShowEnabled(bool enabled);
    }
}
