// Stand-in for the Star Dynasties engine: moments of world time in order (the turn summary sorts updates by it).
using System;

namespace Telmetra.StarDynasties.Engine.Views
{
    public sealed partial class WorldTime : IComparable<WorldTime>, IComparable
    {
        public int CompareTo(WorldTime other) => other == null ? 1 : Tick != other.Tick ? Tick.CompareTo(other.Tick) : Moment.CompareTo(other.Moment);

        int IComparable.CompareTo(object obj) => CompareTo(obj as WorldTime);
    }
}
