// Stand-in for the Star Dynasties engine: a moment of world time. One tick is one turn, half a year;
// the galaxy's calendar starts in the year 2500.
namespace Telmetra.StarDynasties.Engine.Views
{
    public sealed partial class WorldTime
    {
        private const int StartYear = 2500;

        public int Tick { get; }

        public WorldTime(int tick) { Tick = tick; }

        public int Year => StartYear + (Tick >= 0 ? Tick / 2 : (Tick - 1) / 2);

        /// <summary>The month of the year, 0 (early year) or 6 (late year).</summary>
        public int Month => (Tick % 2 + 2) % 2 == 0 ? 0 : 6;

        public bool IsLaterThan(WorldTime other) => Tick > other.Tick;

        public override bool Equals(object obj) => obj is WorldTime other && other.Tick == Tick;

        public override int GetHashCode() => Tick;

        public override string ToString() => (Month < 6 ? "Early " : "Late ") + Year;
    }
}
