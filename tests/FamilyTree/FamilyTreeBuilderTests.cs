using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.FrontEnd.FamilyTree;
using Xunit;

namespace StarDynasties.Tests.FamilyTree
{
    public class FamilyTreeBuilderTests
    {
        [Fact]
        public void ThreeGenerationsGiveOneCardEachParentsAboveChildrenAndNoSharedPositions()
        {
            var state = new GameState();
            var grandfather = state.AddCharacter("Aldo");
            var grandmother = state.AddCharacter("Berta");
            state.Marry(grandfather, grandmother);
            var father = state.AddChild(grandfather, grandmother, "Cato");
            var aunt = state.AddChild(grandfather, grandmother, "Dana");
            var mother = state.AddCharacter("Elsa");
            state.Marry(father, mother);
            var me = state.AddChild(father, mother, "Fenn");
            var sister = state.AddChild(father, mother, "Gwen");

            var graph = new FamilyTreeBuilder().GetFamilyTree(me, 4);

            var shown = new[] { grandfather, grandmother, father, aunt, mother, me, sister };
            foreach (var character in shown)
                Assert.Single(graph.CardList, c => c.Character == character);
            // Comparing the card count with the distinct characters also covers any card beyond
            // the seven listed in shown.
            Assert.Equal(graph.CardList.Count, graph.CardList.Select(c => c.Character).Distinct().Count());

            // Single throws unless exactly one card matches; the loop above has already checked
            // that for every character in shown.
            float Generation(CharacterView c) => graph.CardList.Single(card => card.Character == c).Y;
            foreach (var card in graph.CardList)
            {
                var child = card.Character;
                // Smaller Y counts as higher: Cato must be above Fenn, and Aldo above Cato. Aldo,
                // Berta and Elsa have no parents, so both checks are skipped for them.
                if (child.Father != null && shown.Contains(child.Father)) Assert.True(Generation(child.Father) < card.Y);
                if (child.Mother != null && shown.Contains(child.Mother)) Assert.True(Generation(child.Mother) < card.Y);
            }

            // Cards are grouped by their exact float Y. Within one row, for example Fenn and Gwen,
            // every X must differ.
            foreach (var generation in graph.CardList.GroupBy(c => c.Y))
                Assert.Equal(generation.Count(), generation.Select(c => c.X).Distinct().Count());
        }
    }
}
