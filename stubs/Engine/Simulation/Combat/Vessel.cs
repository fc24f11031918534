// Stand-in for the Star Dynasties engine: the kinds of vessel a fleet's strength is counted in.
namespace Telmetra.StarDynasties.Engine.Simulation.Combat
{
    public enum Vessel { Interceptor, Frigate, Bomber }
}
