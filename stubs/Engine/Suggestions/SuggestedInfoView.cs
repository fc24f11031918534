// Stand-in for the Star Dynasties engine: information the engine suggests looking at: an entity and the
// sub-panels of its panel to open (none: the stand-in names no panel types of the front-end).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.Suggestions
{
    public sealed partial class SuggestedInfoView
    {
        internal SuggestedInfoView(EntityView entity) => EntityView = entity;

        public EntityView EntityView { get; }
        public IEnumerable<Type> InfoSequence => Type.EmptyTypes;
    }
}
