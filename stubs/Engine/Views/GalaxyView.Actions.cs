// Stand-in for the Star Dynasties engine: the galaxy view's part for actions and combat: the player's
// actions (all of them, or those on one entity), the combat buildups and battles.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.OrdersBuildMenus;
using Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Views.Actors;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class GalaxyView
    {
        public CombatBuildup CombatBuildup => State.CombatBuildup;

        public CombatResolution CombatResolution => State.CombatResolution;

        public IEnumerable<CharacterActionView> GetActions(object focus) => ActionMenu.For(ActionActor.Of(State), focus);
    }
}
