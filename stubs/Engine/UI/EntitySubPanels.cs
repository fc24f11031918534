// Stand-in for the Star Dynasties engine: the sub-panels (tabs) of the entity panels beyond the overview: a character's
// family, traits, opinions and history, a house's members and accounts; each a text written from the state, and buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Orders.Economy;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.UI.Interfaces;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.UI
{
    public sealed partial class UIManager
    {
        /// <summary>The tabs after the overview, in their order.</summary>
        private IEnumerable<EntitySubPanelFactory> EntitySubPanels()
        {
            static EntitySubPanelFactory Tab<T>(string name, string icon, Func<ViewBase, bool> isValid, Func<IEntitySubPanelController, T> create) where T : TextSubPanel =>
                new EntitySubPanelFactory(typeof(T), name, icon, "Panel." + name + ".Button.Tooltip", isValid, c => create(c));
            yield return Tab("Family", "icon_family", e => e is CharacterView, c => new FamilySubPanel(this, c));
            yield return Tab("Traits", "icon_trait", e => e is CharacterView, c => new TraitsSubPanel(c));
            yield return Tab("Opinions", "icon_opinion", e => e is CharacterView, c => new OpinionsSubPanel(c));
            yield return Tab("History", "icon_history", e => e is CharacterView, c => new HistorySubPanel(c));
            yield return Tab("Members", "icon_house", e => e is HouseView, c => new MembersSubPanel(c));
            yield return Tab("Accounts", "icon_money", e => e is HouseView, c => new AccountsSubPanel(c));
        }

        internal static LazyText Lines(LazyText text, IEnumerable<object[]> lines)
        {
            foreach (var line in lines) text.Append(Environment.NewLine).Append(line);
            return text;
        }

        internal static LazyText FamilyText(CharacterView c)
        {
            var parents = new[] { c.Father, c.Mother }.Where(p => p != null).ToList();
            var siblings = parents.SelectMany(p => p.Children).Where(s => s != c).Distinct();
            static object[] Kin(string what, CharacterView k) => new object[] { what, ": ", k, k.IsAlive ? ", age " + k.AgeInYears : " (dead)" };
            return Lines(LazyText.Get(c, " of ", (object)c.House ?? "no house"),
                parents.Select(p => Kin(p.Sex == BiologicalSex.Male ? "Father" : "Mother", p))
                    .Concat(c.Spouses.Select(s => Kin("Spouse", s)))
                    .Concat(c.Children.Select(k => Kin(k.Sex == BiologicalSex.Male ? "Son" : "Daughter", k)))
                    .Concat(siblings.Select(s => Kin(s.Sex == BiologicalSex.Male ? "Brother" : "Sister", s))));
        }

        internal static LazyText TraitsText(CharacterView c) =>
            c.TraitList.Count == 0 ? LazyText.Get(c, " has no traits.")
                : Lines(LazyText.Get(c, "'s traits:"), c.TraitList.Select(t => new object[] { t, ": ", GameConfig.StartingTraits.FirstOrDefault(s => s.Title == t)?.Description }));

        /// <summary>The characters this one thinks most of and least of, among those near it (kin, house, faction).</summary>
        internal static LazyText OpinionsText(CharacterView c)
        {
            var known = c.State.Characters.Where(o => o != c && o.IsAlive && (o.House == c.House || o.Faction == c.Faction || c.KinDistanceTo(o) <= 2))
                .Select(o => (Other: o, Approval: c.ApprovalTo(o))).OrderByDescending(o => o.Approval).ToList();
            var shown = known.Take(4).Concat(known.Skip(4).Reverse().Take(2).Reverse());
            return Lines(LazyText.Get("Opinion of ", c, ":"), shown.Select(o => new object[] { o.Other, ": ", o.Approval >= 0 ? "+" : "", (int)Math.Round(o.Approval * 100) }));
        }

        /// <summary>The character's life: birth, houses joined, headships, the updates about it, death; oldest first.</summary>
        internal static LazyText HistoryText(CharacterView c)
        {
            var events = new List<(int Tick, object[] Line)> { (c.BirthTick, new object[] { "Born into ", (object)c.HouseHistory.Entries.FirstOrDefault().Value ?? "no house" }) };
            events.AddRange(c.HouseHistory.Entries.Skip(1).Select(e => (e.Tick, new object[] { "Joined ", e.Value })));
            events.AddRange(c.State.Houses.SelectMany(h => h.HeadHistory.Entries.Where(e => e.Value == c).Select(e => (e.Tick, new object[] { "Became head of ", h }))));
            events.AddRange(c.State.UpdateLog.Where(u => u.RelatedCharacterViewList.Contains(c)).Select(u => (u.TimeOccurred.Tick, new object[] { u.Summary })));
            if (c.DeathTick is int death) events.Add((death, new object[] { "Died" }));
            return Lines(LazyText.Get("The life of ", c, ":"), events.OrderBy(e => e.Tick).Select(e => new object[] { new WorldTime(e.Tick), ": " }.Concat(e.Line).ToArray()));
        }

        internal static LazyText MembersText(HouseView h) =>
            Lines(LazyText.Get(h, ": ", h.Members.Count, " living members"),
                h.Members.OrderByDescending(m => m.IsHead).ThenBy(m => m.BirthTick).Select(m => new object[] { m, m.IsHead ? " (head)" : "", ", age ", m.AgeInYears }));

        internal static LazyText AccountsText(HouseView h) =>
            Lines(LazyText.Get(h, "'s accounts this turn:"), h.Systems.Select(s => new object[] { s, ": +", Income.PerSystem })
                .Append(new object[] { "Income: +", h.FinalIncomeThisTick })
                .Append(new object[] { "Wealth of ", (object)h.CurrentHead ?? "the head", ": ", Math.Round(h.CurrentHead?.Wealth ?? 0f) }));
    }

    /// <summary>A sub-panel showing a text about its entity, and buttons under it.</summary>
    internal abstract class TextSubPanel : IEntitySubPanelSubController
    {
        private const float ButtonHeight = 32f;

        private readonly IEntitySubPanelController controller;
        private readonly string title;
        private readonly (string Text, Action<EntityView, PointerData> Clicked)[] buttons;
        private ILabelController label;
        private EntityView entity;
        private UISize size;

        protected TextSubPanel(IEntitySubPanelController controller, string title, params (string, Action<EntityView, PointerData>)[] buttons)
        {
            this.controller = controller;
            this.title = title;
            this.buttons = buttons;
        }

        protected abstract LazyText Write(EntityView entity);

        public int NumSlots => 1;

        public UISize Initialize(UISize drawArea)
        {
            size = drawArea;
            float buttonsHeight = buttons.Length == 0 ? 0f : ButtonHeight;
            label = controller.AddLabel(new Label(), new UIRect(0, 0, drawArea.Width, drawArea.Height - buttonsHeight), TextType.Body, TextAdjustment.UpperLeft);
            for (int i = 0; i < buttons.Length; i++)
            {
                var (text, clicked) = buttons[i];
                float width = drawArea.Width / buttons.Length;
                var button = controller.AddButton(new Button(), new UIRect(i * width, drawArea.Height - ButtonHeight, width, ButtonHeight));
                button.Set(text);
                button.Clicked += (sender, pointer) => { if (entity != null) clicked(entity, pointer); };
            }
            return size;
        }

        public UISize Update(ViewBase view)
        {
            if (!(view is EntityView entity)) return size;
            this.entity = entity;
            controller.SetTitle(LazyText.Get(title), null, null);
            label.SetText(Write(entity));
            return size;
        }

        private sealed class Label : ILabelSubController { }

        private sealed class Button : IButtonSubController { }
    }

    internal sealed class FamilySubPanel : TextSubPanel
    {
        public FamilySubPanel(UIManager manager, IEntitySubPanelController c) : base(c, "FAMILY", ("FAMILY TREE", (e, pointer) => manager.OnShowFamilyTreeRequested((CharacterView)e))) { }
        protected override LazyText Write(EntityView e) => UIManager.FamilyText((CharacterView)e);
    }

    internal sealed class TraitsSubPanel : TextSubPanel
    {
        public TraitsSubPanel(IEntitySubPanelController c) : base(c, "TRAITS") { }
        protected override LazyText Write(EntityView e) => UIManager.TraitsText((CharacterView)e);
    }

    internal sealed class OpinionsSubPanel : TextSubPanel
    {
        public OpinionsSubPanel(IEntitySubPanelController c) : base(c, "OPINIONS") { }
        protected override LazyText Write(EntityView e) => UIManager.OpinionsText((CharacterView)e);
    }

    internal sealed class HistorySubPanel : TextSubPanel
    {
        public HistorySubPanel(IEntitySubPanelController c) : base(c, "HISTORY") { }
        protected override LazyText Write(EntityView e) => UIManager.HistoryText((CharacterView)e);
    }

    internal sealed class MembersSubPanel : TextSubPanel
    {
        public MembersSubPanel(IEntitySubPanelController c) : base(c, "MEMBERS") { }
        protected override LazyText Write(EntityView e) => UIManager.MembersText((HouseView)e);
    }

    internal sealed class AccountsSubPanel : TextSubPanel
    {
        public AccountsSubPanel(IEntitySubPanelController c) : base(c, "ACCOUNTS") { }
        protected override LazyText Write(EntityView e) => UIManager.AccountsText((HouseView)e);
    }
}
