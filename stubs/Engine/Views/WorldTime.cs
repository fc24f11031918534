// Stand-in for the Star Dynasties engine: a moment of world time. One tick is one turn, half a year;
// the galaxy's calendar starts in the year 2500. Within a tick, each update happens at a moment of its own
// (the front-end tells updates apart by the time they occurred).
namespace Telmetra.StarDynasties.Engine.Views
{
    public sealed partial class WorldTime
    {
        private const int StartYear = 2500;

        public int Tick { get; }

        /// <summary>The moment within the tick (0: the tick itself; an update's place in the log).</summary>
        internal int Moment { get; }

        public WorldTime(int tick) { Tick = tick; }

        internal WorldTime(int tick, int moment) : this(tick) => Moment = moment;

        public int Year => StartYear + (Tick >= 0 ? Tick / 2 : (Tick - 1) / 2);

        /// <summary>The month of the year, 0 (early year) or 6 (late year).</summary>
        public int Month => (Tick % 2 + 2) % 2 == 0 ? 0 : 6;

        public bool IsLaterThan(WorldTime other) => CompareTo(other) > 0;

        public override bool Equals(object obj) => obj is WorldTime other && other.Tick == Tick && other.Moment == Moment;

        public override int GetHashCode() => System.HashCode.Combine(Tick, Moment);

        public override string ToString() => (Month < 6 ? "Early " : "Late ") + Year;
    }
}
