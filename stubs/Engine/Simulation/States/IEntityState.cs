// Stand-in for the Star Dynasties engine: the states an entity is in at a time (head of a house, married,
// at war, ruling, fallen, recovering from losses), shown as icons in groups.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.States
{
    public partial interface IEntityState : ITextElement
    {
        /// <summary>States of a group are shown together.</summary>
        int Group { get; }
    }

    internal sealed class EntityState : Icon, IEntityState
    {
        public EntityState(int group, string text, string imageId, LazyText subText, object context)
            : base(text, imageId, RGBColors.White, subText, context) => Group = group;

        public int Group { get; }

        internal static IEnumerable<IEntityState> Of(EntityView entity, WorldTime time)
        {
            var state = entity.State;
            switch (entity)
            {
                case CharacterView c:
                    if (c.WasDeadAtTime(time)) { yield return new EntityState(0, "Dead", "state_dead", LazyText.Get(c, " is dead."), c); yield break; }
                    if (c.IsHead) yield return new EntityState(0, "Head", "state_head", LazyText.Get("Head of ", c.House), c.House);
                    var spouse = c.Spouses.FirstOrDefault(s => !s.WasDeadAtTime(time));
                    if (spouse != null) yield return new EntityState(1, "Married", "state_married", LazyText.Get("Married to ", spouse), spouse);
                    var battle = state.CombatBuildup.Current;
                    if (battle != null && (battle.AttackingFleetView.Leader == c || battle.DefendingFleetView.Leader == c))
                        yield return new EntityState(2, "At war", "state_war", LazyText.Get("Leads a fleet"), c);
                    break;
                case HouseView h:
                    if (h.IsRulingHouse) yield return new EntityState(0, "Ruling", "state_ruling", LazyText.Get(h, " rules ", h.Systems.Count(), " systems"), h);
                    if (state.CombatBuildup.Current is var b && b != null && (b.AttackingFleetView.Leader.House == h || b.DefendingFleetView.Leader.House == h))
                        yield return new EntityState(2, "At war", "state_war", LazyText.Get("Its fleet is gathering for battle"), h);
                    break;
                case FactionView f:
                    if (f.IsDead) yield return new EntityState(0, "Fallen", "state_dead", LazyText.Get(f, " holds no star system"), f);
                    else if (f.CapitalSystem != null && f.CapitalSystem.Faction != f) yield return new EntityState(0, "Capital lost", "state_war", LazyText.Get(f, " has lost its capital"), f.CapitalSystem);
                    break;
                case StarSystemView s:
                    if (state.SystemLosses.TryGetValue(s, out var lost))
                        yield return new EntityState(2, "Recovering", "state_recovering", LazyText.Get("Recovering from losses of ", lost), s);
                    if (state.IsInAnyFleet(s)) yield return new EntityState(2, "Mobilized", "state_war", LazyText.Get("Its fleet has joined a battle"), s);
                    break;
            }
        }
    }
}
