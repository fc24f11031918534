// Stand-in for the Star Dynasties engine: the debug actions and data the developer tools offer on an entity
// (alone or with a contrasted one) and its story events.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Diagnostics;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.GameplayComponents.MessageGroups;
using Telmetra.StarDynasties.Engine.Updates;

namespace Telmetra.StarDynasties.Engine.Views.Views
{
    public abstract partial class EntityView
    {
        public IEnumerable<DebugAction> GetDebugActions(DebugVisibility visibility)
        {
            switch (this)
            {
                case CharacterView c:
                    yield return new DebugAction("Give 100 wealth", () => c.Wealth += 100f);
                    yield return new DebugAction("Restore action points", () => c.ActionPoints = c.ActionPointsPerTurn);
                    if (visibility == DebugVisibility.Internal && c.IsAlive && !c.IsPlayerCharacter) yield return new DebugAction("Kill", () => c.DeathTick = State.Tick);
                    break;
                case GalaxyView:
                    yield return new DebugAction("Run the AI's turn", () => AI.GameAI.RunTurn(State));
                    if (State.PlayerCharacter != null) yield return new DebugAction("Give the player 1000 wealth", () => State.PlayerCharacter.Wealth += 1000f);
                    break;
                case StarSystemView s when s.RulingHouse != State.PlayerHouse && State.PlayerCharacter != null:
                    yield return new DebugAction("Give to player's house", () => State.Conquer(s, State.PlayerCharacter));
                    break;
            }
        }

        public IEnumerable<DebugAction> GetDebugActions(EntityView contrast, DebugVisibility visibility)
        {
            if (this is CharacterView a && contrast is CharacterView b && a != b && a.IsAlive && b.IsAlive && !a.IsMarried && !b.IsMarried)
                yield return new DebugAction("Marry " + b.GetName(), () => State.Marry(a, b));
            if (this is StarSystemView s && contrast is CharacterView ruler && ruler.House != null && s.RulingHouse != ruler.House)
                yield return new DebugAction("Give to " + ruler.House.GetName(), () => State.Conquer(s, ruler));
        }

        public IEnumerable<DebugGetData> GetDebugGetDatas(DebugVisibility visibility)
        {
            yield return new DebugGetData("Updates about " + GetName(), () => LazyText.Get(string.Join(System.Environment.NewLine,
                State.UpdateLog.Where(u => this is GalaxyView || u.Location == this || u.RelatedCharacterViewList.Contains(this as CharacterView))
                    .Select(u => u.TimeOccurred + ": " + u.Summary))));
            if (this is CharacterView c)
                yield return new DebugGetData("AI report", () => LazyText.Get(c.GetAIPerformanceReport()));
        }

        public IEnumerable<DebugGetData> GetDebugGetDatas(EntityView contrast, DebugVisibility visibility)
        {
            if (this is CharacterView a && contrast is CharacterView b)
                yield return new DebugGetData("Kin distance to " + b.GetName(), () => LazyText.Get(a.KinDistanceTo(b) == int.MaxValue ? "not kin" : a.KinDistanceTo(b).ToString()));
        }

        /// <summary>Story events that can be raised about the entity: an update the player is shown.</summary>
        public IEnumerable<DebugAction> DebugStoryEvents
        {
            get
            {
                yield return new DebugAction("Raise an update about " + GetName(), () =>
                {
                    var update = State.AddUpdate(UpdateNames.StoryEvent, this as StarSystemView, 1, new object[] { "A story event about ", this, "." });
                    if (this is CharacterView c) update.Involve(c, 0f);
                    State.ShowPlayer(update, null, ShownReasons.DevTools);
                });
            }
        }
    }
}
