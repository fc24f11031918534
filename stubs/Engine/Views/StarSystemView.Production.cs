// Stand-in for the Star Dynasties engine: the share (in tenths) of each vessel type in what a system builds,
// from the make-up of its full strength.
using Telmetra.StarDynasties.Engine.CalculatedDataObjects.Data.Stars;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class StarSystemView
    {
        public (float B, float I, float F) ProductionRatio
        {
            get
            {
                var full = StarMilitary.Full(this);
                if (full.Total <= 0f) return (0f, 0f, 0f);
                return (full.Bomber * 10f / full.Total, full.Interceptor * 10f / full.Total, full.Frigate * 10f / full.Total);
            }
        }
    }
}
