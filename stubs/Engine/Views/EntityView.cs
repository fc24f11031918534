// Stand-in for the Star Dynasties engine: the base of every view of an entity (an ID and a name).
namespace Telmetra.StarDynasties.Engine.Views
{
    public abstract partial class EntityView
    {
        public int ID { get; }

        public string Name { get; internal set; }

        protected EntityView(int id, string name)
        {
            ID = id;
            Name = name;
        }

        public override string ToString() => Name;
    }
}
