// Stand-in for the Star Dynasties engine: its link to Steam's stats. It holds the front-end's SteamStat for each
// key and reaches Steam through Steamworks, so it is built with the front-end (src/Assembly-CSharp.csproj), which
// sees both; the engine project leaves it out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Telmetra.StarDynasties.Engine.Steam
{
    public static partial class SteamManager
    {
        public static StatsWrapper Wrapper { get; } = new StatsWrapper();

        /// <summary>The stats, each read from Steam at the start; a change is stored to Steam at once.</summary>
        public partial class StatsWrapper : IStatChangeListener
        {
            private readonly Dictionary<SteamStatBoolKey, SteamStatBool> BoolStats;

            internal StatsWrapper()
            {
                // Every stat counts towards Steam's global totals (how far players get).
                BoolStats = Enum.GetValues<SteamStatBoolKey>().ToDictionary(key => key, key => new SteamStatBool(key, key.ToString(), this, isGlobalStat: true));
                foreach (var stat in BoolStats.Values) stat.GetStat(true);
            }

            public void SetStat(SteamStatBoolKey key, bool value) => BoolStats[key].Value = value;

            public void OnStatChanged()
            {
                foreach (var stat in BoolStats.Values) stat.SetStat();
            }

            /// <summary>Logs the global stats' history, a line a stat and day.</summary>
            public void DumpGlobalStats()
            {
                var text = new StringBuilder("Global stats (stat,day,total):");
                foreach (var stat in BoolStats.Values) stat.AppendGlobalStat(text, DateTime.Now);
                Debug.Log(text.ToString());
            }
        }
    }
}
