// Stand-in for the Star Dynasties engine: the roles (and skills) of a house's members.
namespace Telmetra.StarDynasties.Engine.Simulation.Roles
{
    public enum HouseRole { Administration, Military, Diplomacy, Security, Technology }
}
