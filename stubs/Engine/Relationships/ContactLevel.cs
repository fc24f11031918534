// Stand-in for the Star Dynasties engine: how much a character has to do with another.
namespace Telmetra.StarDynasties.Engine.Relationships.Contact
{
    public enum ContactLevel { Lowest, Low, Medium, High, Highest }
}
