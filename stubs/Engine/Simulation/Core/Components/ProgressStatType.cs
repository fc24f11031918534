// Stand-in for the Star Dynasties engine: the measures of the player's progress recorded each turn.
namespace Telmetra.StarDynasties.Engine.Simulation.Core.Components
{
    public enum ProgressStatType { Score, Power, Bloodline, Income, Stability, Territory, Happiness }
}
