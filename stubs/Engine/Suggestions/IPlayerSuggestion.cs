// Stand-in for the Star Dynasties engine: a suggestion to the player: an icon about an entity, and what to look at.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Suggestions
{
    public partial interface IPlayerSuggestion
    {
        ITextElement Icon { get; }
        IEnumerable<SuggestedInfoView> SuggestedInfos { get; }
    }

    internal sealed class PlayerSuggestion : IPlayerSuggestion
    {
        public PlayerSuggestion(Icon icon, params SuggestedInfoView[] infos)
        {
            Icon = icon;
            SuggestedInfos = infos;
        }

        public ITextElement Icon { get; }
        public IEnumerable<SuggestedInfoView> SuggestedInfos { get; }
    }
}
