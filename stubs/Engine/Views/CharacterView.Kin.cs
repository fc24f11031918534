// Stand-in for the Star Dynasties engine: a character's kin (parents, spouses, children, kin distance),
// kept in the stand-in's game state.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView : EntityView
    {
        internal readonly List<CharacterView> SpouseList = new List<CharacterView>();
        internal readonly List<CharacterView> ChildList = new List<CharacterView>();

        internal CharacterView(GameState state, int id, string name) : base(state, id, name)
        {
        }

        public CharacterView Father { get; internal set; }

        public CharacterView Mother { get; internal set; }

        public IReadOnlyList<CharacterView> Spouses => SpouseList;

        public IReadOnlyList<CharacterView> Children => ChildList;

        /// <summary>Whom the character is to marry when both are of age.</summary>
        internal CharacterView Betrothed { get; set; }

        /// <summary>The characters joined to this one by a parent, child or spouse link.</summary>
        private IEnumerable<CharacterView> Links()
        {
            if (Father != null) yield return Father;
            if (Mother != null) yield return Mother;
            foreach (var spouse in SpouseList) yield return spouse;
            foreach (var child in ChildList) yield return child;
        }

        /// <summary>Steps of parent, child or spouse links between the two; int.MaxValue when not kin.</summary>
        public int KinDistanceTo(CharacterView other)
        {
            if (other == this) return 0;
            var distance = new Dictionary<CharacterView, int> { [this] = 0 };
            var queue = new Queue<CharacterView>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                foreach (var next in current.Links())
                {
                    if (distance.ContainsKey(next)) continue;
                    distance[next] = distance[current] + 1;
                    if (next == other) return distance[next];
                    queue.Enqueue(next);
                }
            }
            return int.MaxValue;
        }

        /// <summary>Adds this character and every kin within the distance to the list.</summary>
        public void AppendVisibleKin(int maxKinDistance, List<CharacterView> list)
        {
            var distance = new Dictionary<CharacterView, int> { [this] = 0 };
            var queue = new Queue<CharacterView>();
            queue.Enqueue(this);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                list.Add(current);
                if (distance[current] == maxKinDistance) continue;
                foreach (var next in current.Links())
                {
                    if (distance.ContainsKey(next)) continue;
                    distance[next] = distance[current] + 1;
                    queue.Enqueue(next);
                }
            }
        }

        /// <summary>
        /// How much the family tree wants this character: its links to characters already shown,
        /// then closeness to the central character.
        /// </summary>
        public double GetImportanceHeuristic(CharacterView central, int maxKinDistance, IList<CharacterView> seenList)
        {
            int linksShown = 0;
            foreach (var link in Links())
                if (seenList.Contains(link)) linksShown++;
            int distance = central.KinDistanceTo(this);
            return linksShown + (distance > maxKinDistance ? 0.0 : 1.0 / (1 + distance));
        }

        /// <summary>Whether the family tree draws the two as a couple: they are or were married.</summary>
        public bool IsFamilyTreeCoupled(CharacterView other) => SpouseList.Contains(other);
    }
}
