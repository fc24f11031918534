// Stand-in for the Star Dynasties engine: the save file's part for the state of actions and their results:
// wealth and action points, unrecovered losses, taxes, the progress measures, secrets and the update log
// (updates come back as their texts; decisions still open are not kept).
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.Simulation.Core.Components;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal static partial class SaveFile
    {
        static partial void WriteExtra(GameState state, JsonObject root)
        {
            root["actions"] = new JsonObject
            {
                ["characters"] = Array(state.Characters, c => new JsonArray(c.ID, c.Wealth, c.ActionPoints)),
                ["losses"] = Array(state.SystemLosses, l => new JsonArray(l.Key.ID, l.Value.Interceptor, l.Value.Frigate, l.Value.Bomber)),
                ["taxed"] = Array(state.LastTaxed, t => new JsonArray(t.Key.ID, t.Value)),
                ["stats"] = Array(state.StatHistory, s => new JsonArray(s.Key.ToString(), new JsonArray(s.Value.Select(v => (JsonNode)v).ToArray()))),
                ["secrets"] = Array(state.Secrets, s => new JsonArray(s.Perpetrators.First().ID, s.Victims.FirstOrDefault()?.ID, s.Time.Tick, s.Summary.ToString())),
                ["updates"] = Array(state.UpdateLog, u => new JsonObject
                {
                    ["name"] = u.Name, ["tick"] = u.TimeOccurred.Tick, ["location"] = u.Location?.ID, ["importance"] = u.Importance,
                    ["summary"] = u.Summary.ToString(), ["related"] = Ids(u.RelatedCharacterViewList),
                }),
            };
        }

        static partial void ReadExtra(GameState state, JsonObject root)
        {
            if (root["actions"] is not JsonObject saved) return;
            var byId = state.Characters.Cast<Views.Views.EntityView>().Concat(state.StarSystems).Concat(state.Houses).ToDictionary(e => e.ID);
            T Find<T>(JsonNode id) where T : class => id != null && byId.TryGetValue((int)id, out var e) ? e as T : null;
            foreach (JsonArray c in saved["characters"].AsArray())
                if (Find<CharacterView>(c[0]) is CharacterView character)
                {
                    character.Wealth = (float)c[1];
                    character.ActionPoints = (int)c[2];
                }
            foreach (JsonArray l in saved["losses"].AsArray())
                if (Find<StarSystemView>(l[0]) is StarSystemView system) state.SystemLosses[system] = new FleetStrength((float)l[1], (float)l[2], (float)l[3]);
            foreach (JsonArray t in saved["taxed"].AsArray())
                if (Find<HouseView>(t[0]) is HouseView house) state.LastTaxed[house] = (int)t[1];
            foreach (JsonArray s in saved["stats"].AsArray())
                state.StatHistory[Enum.Parse<ProgressStatType>((string)s[0])] = s[1].AsArray().Select(v => (float)v).ToList();
            foreach (JsonArray s in saved["secrets"].AsArray())
                if (Find<CharacterView>(s[0]) is CharacterView perpetrator)
                    state.Secrets.Add(new SecretView(perpetrator, Find<CharacterView>(s[1]), new WorldTime((int)s[2]), new object[] { (string)s[3] }));
            foreach (JsonObject u in saved["updates"].AsArray())
            {
                var summary = new object[] { (string)u["summary"] };
                var update = new VisibleUpdate((string)u["name"], new WorldTime((int)u["tick"], state.UpdateLog.Count + 1), Find<StarSystemView>(u["location"]), (int)u["importance"],
                    summary, summary, summary, null);
                foreach (var id in u["related"].AsArray()) update.Involve(Find<CharacterView>(id), 0f);
                state.UpdateLog.Add(update);
            }
        }
    }
}
