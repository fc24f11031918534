// Stand-in for the Star Dynasties engine: how much contact one character has with another.
namespace Telmetra.StarDynasties.Engine.Relationships.Contact
{
    public enum ContactLevel { Lowest, Low, Medium, High, Highest }
}
