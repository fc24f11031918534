// Stand-in for the Star Dynasties engine: a house's flag, its colour and emblem.
using System.Collections.Generic;
using System.Linq;

namespace Telmetra.StarDynasties.Engine
{
    public partial class HouseFlag
    {
        internal const int ColorCount = 12;

        /// <summary>The image names of the emblems a flag can show.</summary>
        public static readonly IList<string> EmblemIDList = Enumerable.Range(1, 24).Select(i => "emblem_" + i.ToString("00")).ToList().AsReadOnly();

        internal readonly int EmblemIndex;

        internal HouseFlag(int colorIndex, int emblemIndex)
        {
            ColorIndex = colorIndex;
            EmblemIndex = emblemIndex;
        }

        internal int ColorIndex { get; }

        public string EmblemID => EmblemIDList[EmblemIndex];

        internal static int EmblemCount => EmblemIDList.Count;
    }
}
