// Stand-in for the Star Dynasties engine: writes the whole game state to a save file (JSON) and reads it back.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.RevisedTutorial;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    internal static partial class SaveFile
    {
        private const string Format = "StarDynastiesStandInSave";

        public static void Write(GameState state, string filename)
        {
            var root = new JsonObject
            {
                ["format"] = Format,
                ["version"] = Main.Version.ToString(),
                ["summary"] = WriteSummary(state),
                ["gameId"] = state.GameID,
                ["seed"] = state.Seed,
                ["tick"] = state.Tick,
                ["difficulty"] = state.Difficulty.ToString(),
                ["nextId"] = state.PeekId(),
                ["player"] = state.PlayerCharacter?.ID,
                ["systems"] = Array(state.StarSystems, s => new JsonObject
                {
                    ["id"] = s.ID, ["name"] = s.Name, ["x"] = s.X, ["y"] = s.Y, ["lanes"] = Ids(s.LaneList), ["rulers"] = WriteHistory(s.RulerHistory),
                    ["territory"] = s.TerritoryFaction?.ID, ["infrastructure"] = s.InfrastructureLevel,
                }),
                ["leagues"] = Array(state.Leagues, l => new JsonObject { ["id"] = l.ID, ["name"] = l.Name, ["masters"] = WriteHistory(l.MasterFactionHistory) }),
                ["factions"] = Array(state.Factions, f => new JsonObject
                {
                    ["id"] = f.ID, ["name"] = f.Name, ["leagues"] = WriteHistory(f.LeagueHistory), ["leadingHouses"] = WriteHistory(f.LeadingHouseHistory),
                }),
                ["houses"] = Array(state.Houses, h => new JsonObject
                {
                    ["id"] = h.ID, ["name"] = h.Name, ["flag"] = WriteFlag(h.Flag), ["factions"] = WriteHistory(h.FactionHistory),
                    ["home"] = h.FirstHome?.ID, ["heads"] = WriteHistory(h.HeadHistory), ["members"] = Ids(h.MemberList),
                    ["council"] = new JsonObject(h.Councillors.Select(c => new System.Collections.Generic.KeyValuePair<string, JsonNode>(c.Key.ToString(), c.Value.ID))),
                }),
                ["characters"] = Array(state.Characters, c => new JsonObject
                {
                    ["id"] = c.ID, ["name"] = c.Name, ["sex"] = c.Sex.ToString(), ["birth"] = c.BirthTick, ["death"] = c.DeathTick,
                    ["houses"] = WriteHistory(c.HouseHistory), ["locations"] = WriteHistory(c.LocationHistory), ["father"] = c.Father?.ID, ["mother"] = c.Mother?.ID,
                    ["spouses"] = Ids(c.SpouseList), ["children"] = Ids(c.ChildList),
                    ["skills"] = new JsonArray(c.SkillLevels.Select(v => (JsonNode)v).ToArray()),
                    ["traits"] = new JsonArray(c.TraitList.Select(t => (JsonNode)t).ToArray()),
                    ["lastHappiness"] = c.LastTickHappiness, ["importanceModifier"] = c.ImportanceModifier,
                    ["betrothed"] = c.Betrothed?.ID, ["ill"] = c.IllSince,
                    ["look"] = WriteLook(c.Appearance),
                }),
                ["wars"] = new JsonArray(state.Wars.Select(w => (JsonNode)new JsonArray(w.Item1, w.Item2)).ToArray()),
                ["importance"] = new JsonArray(state.OverallImportanceModifier, state.HouseMembersImportanceModifier, state.KinImportanceModifier),
                ["tutorial"] = WriteTutorial(state.Tutorial),
            };
            WriteExtra(state, root);
            File.WriteAllText(filename, root.ToJsonString());
        }

        /// <summary>Where other parts of the stand-in write their own state.</summary>
        static partial void WriteExtra(GameState state, JsonObject root);

        /// <summary>Where other parts of the stand-in read their own state back.</summary>
        static partial void ReadExtra(GameState state, JsonObject root);

        private static JsonArray Array<T>(System.Collections.Generic.IEnumerable<T> items, Func<T, JsonNode> write) => new JsonArray(items.Select(write).ToArray());

        private static JsonArray Ids<T>(System.Collections.Generic.IEnumerable<T> items) where T : EntityView => new JsonArray(items.Select(e => (JsonNode)e.ID).ToArray());

        private static JsonArray WriteHistory<T>(History<T> history) where T : EntityView =>
            new JsonArray(history.Entries.Select(e => (JsonNode)new JsonArray(e.Tick, e.Value?.ID)).ToArray());

        private static void ReadHistory<T>(History<T> history, JsonNode node, Func<JsonNode, T> get) where T : EntityView
        {
            foreach (var entry in node.AsArray()) history.Entries.Add(((int)entry[0], get(entry[1])));
        }

        private static JsonArray WriteColor(RGBColor c) => new JsonArray(c.R, c.G, c.B, c.A);

        private static RGBColor ReadColor(JsonNode n) => new RGBColor((float)n[0], (float)n[1], (float)n[2], (float)n[3]);

        private static JsonObject WriteFlag(HouseFlag flag) => flag == null ? null : new JsonObject { ["color"] = WriteColor(flag.PrimaryColor), ["emblem"] = flag.EmblemIndex };

        private static HouseFlag ReadFlag(JsonNode node) => node == null ? null : new HouseFlag(ReadColor(node["color"]), (int)node["emblem"]);

        private static JsonObject WriteLook(Appearance a) => new JsonObject
        {
            ["variant"] = a.Variant, ["face"] = a.FaceID, ["hair"] = a.HairID, ["eyes"] = a.EyesID, ["eyebrows"] = a.EyebrowsID,
            ["nose"] = a.NoseID, ["mouth"] = a.MouthID, ["costume"] = a.CostumeID, ["accessory"] = a.AccessoryID,
            ["hairColor"] = WriteColor(a.HairColor), ["irisColor"] = WriteColor(a.IrisColor), ["costumeColor"] = WriteColor(a.CostumeBaseColor),
            ["skin"] = new JsonArray(a.SkinHue, a.SkinDark, a.SkinValue),
        };

        private static Appearance ReadLook(JsonNode n) => new Appearance
        {
            Variant = (int)n["variant"], FaceID = (int)n["face"], HairID = (int)n["hair"], EyesID = (int)n["eyes"], EyebrowsID = (int)n["eyebrows"],
            NoseID = (int)n["nose"], MouthID = (int)n["mouth"], CostumeID = (int)n["costume"], AccessoryID = (int)n["accessory"],
            HairColor = ReadColor(n["hairColor"]), IrisColor = ReadColor(n["irisColor"]), CostumeBaseColor = ReadColor(n["costumeColor"]),
            SkinHue = (float)n["skin"][0], SkinDark = (float)n["skin"][1], SkinValue = (float)n["skin"][2],
        };

        private static JsonObject WriteSummary(GameState state)
        {
            var character = state.PlayerCharacter;
            return new JsonObject
            {
                ["id"] = state.GameID, ["character"] = character?.Name, ["faction"] = state.PlayerFaction?.Name,
                ["capital"] = state.PlayerFaction?.CapitalSystem?.Name ?? state.PlayerHomeSystem?.Name,
                ["saveTime"] = DateTime.Now.ToString("o"), ["tick"] = state.Tick, ["version"] = Main.Version.ToString(),
                ["sex"] = character?.Sex.ToString(), ["age"] = character?.AgeInYears, ["look"] = character == null ? null : WriteLook(character.Appearance),
                ["flag"] = WriteFlag(state.PlayerFaction?.Flag), ["highlight"] = character == null ? null : WriteColor(character.CostumeHighlightColor),
            };
        }

        private static JsonObject WriteTutorial(TutorialStateManager t) => new JsonObject
        {
            ["isTutorialGame"] = t.IsTutorialGame,
            ["locked"] = new JsonArray(t.Locked.Select(l => (JsonNode)l.ToString()).ToArray()),
            ["counters"] = new JsonObject(t.Counters.Select(c => new System.Collections.Generic.KeyValuePair<string, JsonNode>(c.Key.ToString(), c.Value))),
            ["seen"] = new JsonArray(t.Seen.Select(s => (JsonNode)s).ToArray()),
            ["shown"] = t.CurrentlyShownMessageType?.AssemblyQualifiedName,
            ["data"] = new JsonObject(t.Data.Where(d => d.Value != null).Select(d => new System.Collections.Generic.KeyValuePair<string, JsonNode>(d.Key.ToString(), d.Value.ID))),
            ["happenings"] = new JsonObject(t.Happenings.Select(h => new System.Collections.Generic.KeyValuePair<string, JsonNode>(h.Key, h.Value))),
        };

        private static JsonObject ReadRoot(string filename)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(File.ReadAllText(filename));
            }
            catch (JsonException exception)
            {
                throw new FormatException("not a save file", exception);
            }
            if (node is not JsonObject root || (string)root["format"] != Format) throw new FormatException("not a save file");
            return root;
        }

        public static GameLoader.SavedGameSummary ReadSummary(string filename)
        {
            var s = ReadRoot(filename)["summary"];
            var look = s["look"] == null ? new Appearance() : ReadLook(s["look"]);
            return new GameLoader.SavedGameSummary
            {
                ID = (string)s["id"], CharacterName = (string)s["character"], FactionName = (string)s["faction"],
                CapitalSystemName = (string)s["capital"], SaveTime = DateTime.Parse((string)s["saveTime"], null, System.Globalization.DateTimeStyles.RoundtripKind),
                WorldTime = new WorldTime((int)s["tick"]), Version = Version.Parse((string)s["version"]), FactionFlag = ReadFlag(s["flag"]),
                CharacterPortrait = look.ToPortrait(Enum.Parse<BiologicalSex>((string)s["sex"] ?? "Male"), (int?)s["age"] ?? 0, s["highlight"] == null ? new RGBColor(135, 135, 135) : ReadColor(s["highlight"])),
            };
        }

        public static GameState Read(string filename)
        {
            var root = ReadRoot(filename);
            try
            {
                return Read(root);
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is NullReferenceException || exception is ArgumentException || exception is System.Collections.Generic.KeyNotFoundException)
            {
                throw new FormatException("damaged save file: " + exception.Message, exception);
            }
        }

        private static GameState Read(JsonObject root)
        {
            var state = new GameState { GameID = (string)root["gameId"], Seed = (int)root["seed"], Tick = (int)root["tick"], Difficulty = Enum.Parse<Difficulty>((string)root["difficulty"]) };
            var byId = new System.Collections.Generic.Dictionary<int, EntityView>();
            T Get<T>(JsonNode id) where T : EntityView => id == null ? null : (T)byId[(int)id];
            foreach (var n in root["systems"].AsArray()) byId[(int)n["id"]] = state.Restore(new StarSystemView(state, (int)n["id"], (string)n["name"], (float)n["x"], (float)n["y"]));
            foreach (var n in root["leagues"].AsArray()) byId[(int)n["id"]] = state.Restore(new LeagueView(state, (int)n["id"], (string)n["name"]));
            foreach (var n in root["factions"].AsArray()) byId[(int)n["id"]] = state.Restore(new FactionView(state, (int)n["id"], (string)n["name"]));
            foreach (var n in root["houses"].AsArray()) byId[(int)n["id"]] = state.Restore(new HouseView(state, (int)n["id"], (string)n["name"], ReadFlag(n["flag"])));
            foreach (var n in root["characters"].AsArray()) byId[(int)n["id"]] = state.Restore(new CharacterView(state, (int)n["id"], (string)n["name"]));
            foreach (var n in root["systems"].AsArray())
            {
                var s = Get<StarSystemView>(n["id"]);
                s.LaneList.AddRange(n["lanes"].AsArray().Select(Get<StarSystemView>));
                ReadHistory(s.RulerHistory, n["rulers"], Get<HouseView>);
                s.TerritoryFaction = Get<FactionView>(n["territory"]);
                s.InfrastructureLevel = (int)n["infrastructure"];
            }
            foreach (var n in root["leagues"].AsArray()) ReadHistory(Get<LeagueView>(n["id"]).MasterFactionHistory, n["masters"], Get<FactionView>);
            foreach (var n in root["factions"].AsArray())
            {
                var f = Get<FactionView>(n["id"]);
                ReadHistory(f.LeagueHistory, n["leagues"], Get<LeagueView>);
                ReadHistory(f.LeadingHouseHistory, n["leadingHouses"], Get<HouseView>);
            }
            foreach (var n in root["houses"].AsArray())
            {
                var h = Get<HouseView>(n["id"]);
                ReadHistory(h.FactionHistory, n["factions"], Get<FactionView>);
                h.HomeSystem = Get<StarSystemView>(n["home"]);
                ReadHistory(h.HeadHistory, n["heads"], Get<CharacterView>);
                h.MemberList.AddRange(n["members"].AsArray().Select(Get<CharacterView>));
                if (n["council"] is JsonObject council)
                    foreach (var seat in council) h.Councillors[Enum.Parse<HouseRole>(seat.Key)] = Get<CharacterView>(seat.Value);
            }
            foreach (var n in root["characters"].AsArray())
            {
                var c = Get<CharacterView>(n["id"]);
                c.Sex = Enum.Parse<BiologicalSex>((string)n["sex"]);
                c.BirthTick = (int)n["birth"];
                c.DeathTick = (int?)n["death"];
                ReadHistory(c.HouseHistory, n["houses"], Get<HouseView>);
                ReadHistory(c.LocationHistory, n["locations"], Get<StarSystemView>);
                c.Father = Get<CharacterView>(n["father"]);
                c.Mother = Get<CharacterView>(n["mother"]);
                c.SpouseList.AddRange(n["spouses"].AsArray().Select(Get<CharacterView>));
                c.ChildList.AddRange(n["children"].AsArray().Select(Get<CharacterView>));
                var skills = n["skills"].AsArray();
                for (int i = 0; i < c.SkillLevels.Length; i++) c.SkillLevels[i] = (int)skills[i];
                c.TraitList.AddRange(n["traits"].AsArray().Select(t => (string)t));
                c.Appearance = ReadLook(n["look"]);
                c.LastTickHappiness = (float)n["lastHappiness"];
                c.ImportanceModifier = (int)n["importanceModifier"];
                c.Betrothed = Get<CharacterView>(n["betrothed"]);
                c.IllSince = (int?)n["ill"];
            }
            state.PlayerCharacter = Get<CharacterView>(root["player"]);
            foreach (var w in root["wars"].AsArray()) state.Wars.Add(((int)w[0], (int)w[1]));
            var importance = root["importance"].AsArray();
            state.OverallImportanceModifier = (int)importance[0];
            state.HouseMembersImportanceModifier = (int)importance[1];
            state.KinImportanceModifier = (int)importance[2];
            state.SetNextId((int)root["nextId"]);
            var t = root["tutorial"];
            var tutorial = state.Tutorial;
            tutorial.IsTutorialGame = (bool)t["isTutorialGame"];
            foreach (var l in t["locked"].AsArray()) tutorial.Locked.Add(Enum.Parse<TutorialLock>((string)l));
            foreach (var c in t["counters"].AsObject()) tutorial.Counters[Enum.Parse<TutorialCounter>(c.Key)] = (int)c.Value;
            foreach (var s in t["seen"].AsArray()) tutorial.Seen.Add((string)s);
            tutorial.CurrentlyShownMessageType = t["shown"] == null ? null : Type.GetType((string)t["shown"]);
            foreach (var d in t["data"].AsObject()) tutorial.Data[Enum.Parse<TutorialDataKey>(d.Key)] = Get<EntityView>(d.Value);
            if (t["happenings"] is JsonObject happenings)
                foreach (var h in happenings) tutorial.Happenings[h.Key] = (bool)h.Value;
            ReadExtra(state, root);
            state.ReseedRandom();
            return state;
        }
    }
}
