// Stand-in for the Star Dynasties engine: the game's map modes, AI, developer tools and profiling hooks.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.AI;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.Simulation.Map;

namespace Telmetra.StarDynasties.Engine
{
    public partial class Game
    {
        private GameDebug debug;
        private GameAI ai;
        private GameProfiling profiling;
        private IList<MapModeView> mapModes;

        public GameDebug Debug => debug ??= new GameDebug();

        public GameAI AI => ai ??= new GameAI(this);

        public GameProfiling Profiling => profiling ??= new GameProfiling();

        /// <summary>The map modes, the first being the default.</summary>
        public IEnumerable<MapModeView> MapModes => mapModes ??= MapModeView.All(State);
    }
}
