// Stand-in for the Star Dynasties engine: thrown when a view is read while the simulation is changing the state.
// The stand-in runs a turn's rules within EndPlayerTurn, on the caller's thread, so no read can meet a running turn.
using System;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class LockedSimulationDataException : InvalidOperationException
    {
        public LockedSimulationDataException() : base("The simulation is changing the game state.") { }
    }
}
