// Stand-in for the Star Dynasties engine: the states of an entity at a time.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.States;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public abstract partial class EntityView
    {
        public IEnumerable<IEntityState> GetStates(WorldTime atTime) => EntityState.Of(this, atTime);
    }
}
