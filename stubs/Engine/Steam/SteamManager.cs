// Stand-in for the Star Dynasties engine: its link to Steam's stats. The engine does not reference Unity or
// Steamworks, so the stats are kept here in memory; StatChanged tells a listener (such as the front-end's
// Steamworks stand-in) of each change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telmetra.StarDynasties.Engine.Steam
{
    public enum SteamStatBoolKey
    {
        EngagePastWar, FindYourself, Made4Turns, Made8Turns, Made16Turns, Made32Turns, Made64Turns, ScrutinizeWarActions,
        TENTURNTUTORIALFINISHED, TUTORIAL_MAIN_MENU_REACHED, TestMainIsGameInProgress, TutorialEnd, Victory,
    }

    /// <summary>The integer stats (the front-end names the type; the stand-in keeps none).</summary>
    public enum SteamStatIntKey
    {
    }

    /// <summary>Told when a stat changes.</summary>
    public interface IStatChangeListener
    {
        void OnStatChanged();
    }

    public static partial class SteamManager
    {
        public static StatsWrapper Wrapper { get; } = new StatsWrapper();

        public partial class StatsWrapper
        {
            private readonly Dictionary<SteamStatBoolKey, bool> BoolStats = new Dictionary<SteamStatBoolKey, bool>();

            /// <summary>Raised with the stat's name and new value.</summary>
            public event Action<string, int> StatChanged;

            public bool GetStat(SteamStatBoolKey key) => BoolStats.TryGetValue(key, out bool value) && value;

            public void SetStat(SteamStatBoolKey key, bool value)
            {
                if (GetStat(key) == value && BoolStats.ContainsKey(key)) return;
                BoolStats[key] = value;
                Changed(key.ToString(), value ? 1 : 0);
            }

            private void Changed(string name, int value)
            {
                StatChanged?.Invoke(name, value);
            }

            /// <summary>Writes every stat to the engine's log.</summary>
            public void DumpGlobalStats()
            {
                foreach (var stat in BoolStats.Select(s => s.Key + "=" + s.Value))
                    Error.Log("Steam stat " + stat);
            }
        }
    }
}
