// Stand-in for Steamworks.NET (Steamworks.SteamUserStats): the user's stats, kept in memory; Steam is never reached.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static partial class SteamUserStats
    {
        static readonly Dictionary<string, int> Stats = new();

        public static bool GetStat(string name, out int data) => Stats.TryGetValue(name, out data);

        public static bool SetStat(string name, int data)
        {
            Stats[name] = data;
            return true;
        }

        // The global history has one day, today, whose total is this user's value. cubData is in bytes.
        public static int GetGlobalStatHistory(string name, long[] data, uint cubData)
        {
            if (!Stats.TryGetValue(name, out int value) || cubData < sizeof(long) || data.Length == 0) return 0;
            data[0] = value;
            return 1;
        }
    }
}
