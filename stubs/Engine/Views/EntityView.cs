// Stand-in for the Star Dynasties engine: the base of every view of an entity (an ID and a name),
// each one an entity of the stand-in's game state.
using Telmetra.StarDynasties.Engine.StandIn;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public abstract partial class EntityView
    {
        internal readonly GameState State;

        public int ID { get; }

        public string Name { get; internal set; }

        protected EntityView(GameState state, int id, string name)
        {
            State = state;
            ID = id;
            Name = name;
        }

        public virtual string GetName(bool isFull = false) => Name;

        public override string ToString() => Name;
    }
}
