// Stand-in for the Star Dynasties engine: the galaxy view's part for actions and combat: the player's
// actions (all of them, or those on one entity), the combat buildups and battles.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView
    {
        public CombatBuildup CombatBuildup => State.CombatBuildup;

        public CombatResolution CombatResolution => State.CombatResolution;

        /// <summary>The player's actions: with no focus every kind (the star system chosen when done), else those on the focus.</summary>
        public IEnumerable<CharacterActionView> GetActions(EntityView focus)
        {
            var actor = State.PlayerCharacter;
            if (actor == null || !actor.IsAlive) return Enumerable.Empty<CharacterActionView>();
            var kinds = new List<(ActionKind Kind, EntityView Target)>();
            switch (focus)
            {
                case null:
                    foreach (var kind in new[] { ActionKind.Attack, ActionKind.LevyTax, ActionKind.SendGift, ActionKind.HoldFeast }) kinds.Add((kind, null));
                    break;
                case StarSystemView system:
                    kinds.Add((ActionKind.Attack, system));
                    kinds.Add((ActionKind.LevyTax, system));
                    if (system.CurrentRuler != null) kinds.Add((ActionKind.SendGift, system.CurrentRuler));
                    break;
                case CharacterView character when character == actor:
                    kinds.Add((ActionKind.HoldFeast, null));
                    break;
                case CharacterView character:
                    kinds.Add((ActionKind.SendGift, character));
                    break;
                case HouseView house when house.CurrentHead != null && house != actor.House:
                    kinds.Add((ActionKind.SendGift, house.CurrentHead));
                    break;
            }
            return kinds.Select(k => new CharacterActionView(k.Kind, actor, k.Target)).ToList();
        }
    }
}
