// Stand-in for the Star Dynasties engine: a map mode, a way of colouring and marking the galaxy map:
// by realm, by expansion (who could still take what), by military strength, by wealth, by relation to the player.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Views.Views;
using Telmetra.StarDynasties.Engine.Mapmodes;
using Telmetra.StarDynasties.Engine.Relations;

namespace Telmetra.StarDynasties.Engine.Simulation.Map
{
    public sealed partial class MapModeView
    {
        private readonly GameState state;
        private readonly MapModeKind kind;

        internal MapModeView(GameState state, MapModeKind kind)
        {
            this.state = state;
            this.kind = kind;
            Icon = new Icon(kind.ToString(), "mapmode_" + kind.ToString().ToLowerInvariant(), RGBColors.White, LazyText.Get(Description), null);
        }

        public ITextElement Icon { get; }

        private string Description => kind switch
        {
            MapModeKind.Realms => "Realms: each star system in the colour of its faction",
            MapModeKind.Expansion => "Expansion: the systems your realm can reach and attack",
            MapModeKind.Military => "Military: the strength of each system's fleet",
            MapModeKind.Wealth => "Wealth: how rich each system's ruler is",
            _ => "Diplomacy: your own realm, your league, and the others",
        };

        private static RGBColor Shade(float t, RGBColor low, RGBColor high)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new RGBColor(low.R + (high.R - low.R) * t, low.G + (high.G - low.G) * t, low.B + (high.B - low.B) * t, 0.6f);
        }

        private static readonly RGBColor Low = new RGBColor(0.2f, 0.2f, 0.6f), High = new RGBColor(0.9f, 0.3f, 0.2f), None = new RGBColor(0.5f, 0.5f, 0.5f, 0.3f);

        /// <summary>A faction's own colour, from its place among the factions.</summary>
        private RGBColor FactionColor(FactionView faction)
        {
            if (faction == null) return None;
            float hue = (state.Factions.IndexOf(faction) * 0.61803f) % 1f;
            float r = Math.Abs(hue * 6f - 3f) - 1f, g = 2f - Math.Abs(hue * 6f - 2f), b = 2f - Math.Abs(hue * 6f - 4f);
            return new RGBColor(Math.Clamp(r, 0.15f, 0.9f), Math.Clamp(g, 0.15f, 0.9f), Math.Clamp(b, 0.15f, 0.9f), 0.6f);
        }

        private bool IsReachable(StarSystemView system) =>
            state.PlayerCharacter != null && system.IsColonized && !Realm.Contains(state.PlayerCharacter, system) && system.LaneList.Any(l => Realm.Contains(state.PlayerCharacter, l));

        public void GetColors(StarSystemView system, out RGBColor color, out RGBColor contrastColor, EntityView focus)
        {
            contrastColor = focus is StarSystemView f && f == system || focus is FactionView ff && ff == system.Faction ? RGBColors.White : RGBColors.Transparent;
            float maxStrength = Math.Max(1f, state.StarSystems.Max(s => state.SystemStrength(s).Total));
            float maxWealth = Math.Max(1f, state.StarSystems.Max(s => s.CurrentRuler?.Wealth ?? 0f));
            color = kind switch
            {
                MapModeKind.Realms => FactionColor(system.Faction),
                MapModeKind.Expansion => !system.IsColonized ? None : IsReachable(system) ? High : system.RulingHouse == state.PlayerHouse ? Low : None,
                MapModeKind.Military => system.IsColonized ? Shade(state.SystemStrength(system).Total / maxStrength, Low, High) : None,
                MapModeKind.Wealth => system.IsColonized ? Shade((system.CurrentRuler?.Wealth ?? 0f) / maxWealth, Low, High) : None,
                _ => system.Faction == null ? None : system.Faction == state.PlayerFaction ? new RGBColor(0.2f, 0.7f, 0.2f, 0.6f)
                    : system.League != null && system.League == state.PlayerLeague ? new RGBColor(0.2f, 0.5f, 0.8f, 0.6f) : new RGBColor(0.7f, 0.2f, 0.2f, 0.6f),
            };
        }

        public RGBColor GetBorderColor(FactionView faction, bool isHighlighted, EntityView focus)
        {
            var color = kind == MapModeKind.Realms ? FactionColor(faction) : faction == state.PlayerFaction ? new RGBColor(0.2f, 0.7f, 0.2f) : None;
            return isHighlighted || focus is FactionView f && f == faction ? new RGBColor(color.R, color.G, color.B, 1f) : color;
        }

        public LazyText GetText(StarSystemView system, EntityView focus) => kind switch
        {
            MapModeKind.Military when system.IsColonized => LazyText.Get(state.SystemStrength(system).ToString()),
            MapModeKind.Wealth when system.CurrentRuler != null => LazyText.Get(Math.Floor(system.CurrentRuler.Wealth).ToString("n0")),
            _ => LazyText.Get(),
        };

        public LazyText GetTooltip(StarSystemView system, EntityView focus)
        {
            var text = LazyText.Get(system);
            if (system.Faction != null) text.Append(Environment.NewLine, "Faction: ", system.Faction);
            if (system.CurrentRuler != null) text.Append(Environment.NewLine, "Ruler: ", system.CurrentRuler);
            if (kind == MapModeKind.Military || kind == MapModeKind.Expansion) text.Append(Environment.NewLine, "Strength: ", state.SystemStrength(system));
            if (kind == MapModeKind.Expansion && IsReachable(system)) text.Append(Environment.NewLine, "Your realm can attack it.");
            return text;
        }

        public IEnumerable<ITextElement> GetIcons(StarSystemView system, EntityView focus)
        {
            if (system.IsCapitalSystem) yield return new Icon("Capital", "icon_capital", RGBColors.White, LazyText.Get("Capital of ", system.Faction), system.Faction);
            if (state.IsInAnyFleet(system) || state.CombatResolution.Current?.LocationView == system)
                yield return new Icon("Battle", "icon_battle", RGBColors.White, LazyText.Get("A battle is being prepared or fought"), system);
        }

        internal static IList<MapModeView> All(GameState state) =>
            Enum.GetValues(typeof(MapModeKind)).Cast<MapModeKind>().Select(k => new MapModeView(state, k)).ToList();
    }
}
