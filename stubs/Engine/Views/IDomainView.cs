// Stand-in for the Star Dynasties engine: what a domain card shows of a house (or of the house the new-game menu sets up).
using Telmetra.StarDynasties.Engine.SocialRank;

namespace Telmetra.StarDynasties.Engine.Views
{
    public interface IDomainView
    {
        HouseFlag Flag { get; }

        HouseType HouseType { get; }
    }
}
