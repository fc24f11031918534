// Stand-in for the Star Dynasties engine: a pooled group of icons (text elements) shown together, with an optional
// tooltip for the whole group, as a provider fills them in for a row of icons.
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public partial interface IIconGroupListProvider
    {
        /// <summary>Adds this provider's icon groups to the list.</summary>
        void GetIcons(List<IconGroup> iconGroupList);
    }

    public sealed partial class IconGroup : DisposablePooledObject
    {
        private IconGroup() { }

        public static IconGroup Get(IEnumerable<ITextElement> icons, LazyText collectiveTooltip)
        {
            var group = Get(() => new IconGroup(), 64);
            group.IconList.AddRange(icons);
            group.CollectiveTooltip = collectiveTooltip;
            return group;
        }

        public List<ITextElement> IconList { get; } = new List<ITextElement>();

        public LazyText CollectiveTooltip { get; private set; }

        protected override void OnRelease()
        {
            IconList.Clear();
            CollectiveTooltip = null;
        }
    }
}
