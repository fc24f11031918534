// Stand-in for the Star Dynasties engine: the small value types of the root namespace.
namespace Telmetra.StarDynasties.Engine
{
    public enum AgeClass { Infant, Child, Young, Middle, Old }

    public enum BiologicalSex { Male, Female }

    public enum Difficulty { Easy, Normal, Medium, Hard }
}
