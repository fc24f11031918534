// Stand-in for the Star Dynasties engine: the one small game state that every view reads from.
// The views of the stand-in are the state's own entities (one object per entity), so the
// front-end can compare them by reference and key dictionaries with them, as it does.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        private int nextId = 1;

        public readonly List<CharacterView> Characters = new List<CharacterView>();

        public int NewId() => nextId++;

        public CharacterView AddCharacter(string name)
        {
            var character = new CharacterView(this, NewId(), name);
            Characters.Add(character);
            return character;
        }

        public void Marry(CharacterView a, CharacterView b)
        {
            if (!a.SpouseList.Contains(b)) a.SpouseList.Add(b);
            if (!b.SpouseList.Contains(a)) b.SpouseList.Add(a);
        }

        public CharacterView AddChild(CharacterView father, CharacterView mother, string name)
        {
            var child = AddCharacter(name);
            child.Father = father;
            child.Mother = mother;
            father?.ChildList.Add(child);
            mother?.ChildList.Add(child);
            return child;
        }
    }
}
