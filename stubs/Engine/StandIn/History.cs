// Stand-in for the Star Dynasties engine: the history of one link of an entity (its house, ruler, league...),
// so views can answer for a past time. Before its first record a link had its first value.
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal sealed class History<T> where T : class
    {
        internal readonly List<(int Tick, T Value)> Entries = new List<(int Tick, T Value)>();

        public T Current => Entries.Count == 0 ? null : Entries[Entries.Count - 1].Value;

        public void Set(int tick, T value)
        {
            if (Entries.Count > 0 && Entries[Entries.Count - 1].Tick == tick) Entries[Entries.Count - 1] = (tick, value);
            else if (Entries.Count == 0 || Current != value) Entries.Add((tick, value));
        }

        public T At(int tick)
        {
            if (Entries.Count == 0) return null;
            T value = Entries[0].Value;
            foreach (var entry in Entries)
            {
                if (entry.Tick > tick) break;
                value = entry.Value;
            }
            return value;
        }

        /// <summary>Every value the link ever had, oldest first.</summary>
        public IEnumerable<T> Values
        {
            get { foreach (var entry in Entries) yield return entry.Value; }
        }
    }
}
