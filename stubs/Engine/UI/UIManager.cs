// Stand-in for the Star Dynasties engine: the engine's side of the interface: the sub-panels it offers for an entity
// (each made of the front-end's controls through the UI.Interfaces contracts) and its requests to the front-end.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    public sealed partial class UIManager
    {
        internal UIManager()
        {
            var tabs = new List<EntitySubPanelFactory>
            {
                new EntitySubPanelFactory(typeof(OverviewSubPanel), "Overview", "icon_overview", null, entity => entity is EntityView,
                    controller => new OverviewSubPanel(this, controller)),
            };
            tabs.AddRange(EntitySubPanels());
            OrderedSubPanelFactoryList = tabs;
        }

        /// <summary>The sub-panels in the order their tabs show.</summary>
        public IReadOnlyList<EntitySubPanelFactory> OrderedSubPanelFactoryList { get; }

        /// <summary>A new sub-controller of the given type (a list item's, say) for the front-end's controller.</summary>
        public IControlSubController GetSubController(Type subControllerType, IControlController controller) =>
            (IControlSubController)Activator.CreateInstance(subControllerType, this, controller);

        public event Action<ViewBase, PointerData> EntityClicked;
        public event Action<VisibleUpdate> ShowUpdateRequested;
        public event Action<VisibleUpdate, UIPoint, IControlController> ShowUpdateContextRequested;
        public event Action<HouseView> ShowHierarchyRequested;
        public event Action<CharacterView> ShowFamilyTreeRequested;

        internal void OnEntityClicked(ViewBase entity, PointerData pointerData) => EntityClicked?.Invoke(entity, pointerData);

        internal void OnShowFamilyTreeRequested(CharacterView character) { if (character != null) ShowFamilyTreeRequested?.Invoke(character); }

        internal void OnShowHierarchyRequested(HouseView house) { if (house != null) ShowHierarchyRequested?.Invoke(house); }
    }

    /// <summary>Makes one kind of sub-panel for the entities it is valid for.</summary>
    public sealed partial class EntitySubPanelFactory
    {
        private readonly Func<ViewBase, bool> isValid;
        private readonly Func<IEntitySubPanelController, IEntitySubPanelSubController> create;

        internal EntitySubPanelFactory(Type panelType, string buttonName, string buttonIcon, string tooltipTextKey,
            Func<ViewBase, bool> isValid, Func<IEntitySubPanelController, IEntitySubPanelSubController> create)
        {
            PanelType = panelType;
            ButtonName = buttonName;
            ButtonIcon = buttonIcon;
            TooltipTextKey = tooltipTextKey;
            this.isValid = isValid;
            this.create = create;
        }

        /// <summary>The type of the sub-controllers this factory makes.</summary>
        public Type PanelType { get; }
        public string ButtonName { get; }
        public string ButtonIcon { get; }
        public string TooltipTextKey { get; }

        public bool IsValid(ViewBase entity) => isValid(entity);

        public IEntitySubPanelSubController Create(IEntitySubPanelController controller) => create(controller);
    }

    /// <summary>The overview sub-panel: who or what the entity is, where it belongs, and buttons to focus on it and to
    /// show the family tree of its character and the feudal hierarchy of its house.</summary>
    internal sealed class OverviewSubPanel : IEntitySubPanelSubController
    {
        private const float ButtonHeight = 32f;

        private readonly UIManager manager;
        private readonly IEntitySubPanelController controller;
        private ILabelController summary;
        private EntityView entity;
        private UISize size;

        public OverviewSubPanel(UIManager manager, IEntitySubPanelController controller)
        {
            this.manager = manager;
            this.controller = controller;
        }

        public int NumSlots => 1;

        public UISize Initialize(UISize drawArea)
        {
            size = drawArea;
            summary = controller.AddLabel(new Label(), new UIRect(0, 0, drawArea.Width, drawArea.Height - ButtonHeight), TextType.Body, TextAdjustment.UpperLeft);
            AddButton(0, "FOCUS", pointer => manager.OnEntityClicked(entity, pointer));
            AddButton(1, "FAMILY", pointer => manager.OnShowFamilyTreeRequested(entity.GetCharacter()));
            AddButton(2, "HIERARCHY", pointer => manager.OnShowHierarchyRequested(entity.GetHouse()));
            return size;
        }

        public UISize Update(ViewBase view)
        {
            if (!(view is EntityView entity)) return size;
            this.entity = entity;
            controller.SetTitle(LazyText.Get(entity.GetName(true)), null, null);
            var text = LazyText.Get(entity.GetName(true));
            AppendLine(text, "House", entity.GetHouse(), entity);
            AppendLine(text, "Faction", entity.GetFaction(), entity);
            AppendLine(text, "League", entity.GetLeague(), entity);
            AppendLine(text, "System", entity.GetStarSystem(), entity);
            summary.SetText(text);
            return size;
        }

        private void AddButton(int column, string text, Action<PointerData> clicked)
        {
            float width = size.Width / 3;
            var button = controller.AddButton(new Button(), new UIRect(column * width, size.Height - ButtonHeight, width, ButtonHeight));
            button.Set(text);
            button.Clicked += (sender, pointer) => { if (entity != null) clicked(pointer); };
        }

        private static void AppendLine(LazyText text, string label, EntityView related, EntityView entity)
        {
            if (related != null && related != entity) text.Append(Environment.NewLine, label, ": ").AppendNeutral(related);
        }

        private sealed class Label : ILabelSubController { }

        private sealed class Button : IButtonSubController { }
    }
}
