// Stand-in for the Star Dynasties engine: the states of an entity (now, or at a time).
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.States;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public abstract partial class EntityView
    {
        public IEnumerable<IEntityState> GetStates(WorldTime atTime) => EntityState.Of(this, atTime);

        public IEnumerable<IEntityState> States => GetStates(State.CurrentTime);
    }
}

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        /// <summary>The states worth showing on a card: those of the first groups (rank and family).</summary>
        public IEnumerable<ITextElement> GetImportantStates(WorldTime atTime) => GetStates(atTime).Where(s => s.Group <= 1);
    }
}
