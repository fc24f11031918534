// Stand-in for the Star Dynasties engine: information the engine suggests looking at: an entity and the
// sub-panels of its panel to open.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Suggestions
{
    public sealed partial class SuggestedInfoView
    {
        internal SuggestedInfoView(EntityView entity, params string[] infoSequence)
        {
            EntityView = entity;
            InfoSequence = infoSequence;
        }

        public EntityView EntityView { get; }
        public IEnumerable<string> InfoSequence { get; }
    }
}
