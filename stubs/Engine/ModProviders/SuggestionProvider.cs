// Stand-in for the Star Dynasties engine: the suggestions to the player, read from the state: action points
// left, an attack the player's house could make, a heir to marry, an empty purse.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Suggestions;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.ModProviders
{
    internal static class SuggestionProvider
    {
        public static IEnumerable<IPlayerSuggestion> For(GameState state)
        {
            var player = state.PlayerCharacter;
            if (player == null || !player.IsAlive) yield break;
            if (player.ActionPoints > 0)
                yield return new PlayerSuggestion(new Icon("Actions", "suggestion_actions", RGBColors.White,
                    LazyText.Get("You have ", player.ActionPoints, " action points left this turn."), player), new SuggestedInfoView(player));
            var attack = new CharacterActionView(ActionKind.Attack, player, null);
            var target = state.StarSystems.Where(s => attack.WhyNot(s) == null).OrderBy(s => state.SystemStrength(s).Total).FirstOrDefault();
            if (target != null && attack.CanPayCost)
                yield return new PlayerSuggestion(new Icon("Attack", "suggestion_attack", RGBColors.White,
                    LazyText.Get(target, " is within reach of your house; its strength is ", state.SystemStrength(target), "."), target), new SuggestedInfoView(target));
            var heir = state.PlayerHouse?.Heir;
            if (heir != null && heir.IsAdult && !heir.IsMarried)
                yield return new PlayerSuggestion(new Icon("Marriage", "suggestion_marriage", RGBColors.White,
                    LazyText.Get("Your heir ", heir, " is not married."), heir), new SuggestedInfoView(heir));
            if (player.Wealth < 25f)
                yield return new PlayerSuggestion(new Icon("Money", "suggestion_money", RGBColors.White,
                    LazyText.Get("Your purse is nearly empty; your vassals could be taxed."), player.House), new SuggestedInfoView(player.House));
        }
    }
}
