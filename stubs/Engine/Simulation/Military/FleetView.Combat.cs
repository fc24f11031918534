// Stand-in for the Star Dynasties engine: a fleet's part in combat: the star systems that joined it, who
// takes part (systems within two lanes of the battle) and who only supports, its strength and its losses.
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Memory.Collections;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    public partial class FleetView
    {
        internal const int ParticipationReach = 2;

        internal readonly List<StarSystemView> Members = new List<StarSystemView>();
        private FleetStrength losses = FleetStrength.Zero;

        public CharacterView Commander { get; internal set; }

        public FleetStrength MercenaryStrength { get; internal set; } = FleetStrength.Zero;

        public FleetStrength Strength =>
            Members.Where(IsInReach).Aggregate(MercenaryStrength, (sum, s) => sum + State.SystemStrength(s)) - losses;

        /// <summary>The rule for who is on the player's side: the leader belongs to the player's faction.</summary>
        public bool IsPlayerAllied => Leader.Faction != null ? Leader.Faction == State.PlayerFaction : Leader.House == State.PlayerHouse;

        internal void Join(StarSystemView system)
        {
            if (Members.Contains(system)) return;
            Members.Add(system);
            State.Tutorial.Trigger(RevisedTutorial.TutorialEvent.Trigger_JoinedEvent);
        }

        internal void TakeLosses(float damage)
        {
            float total = Strength.Total;
            if (total > 0) losses += Strength * (System.Math.Min(damage, total) / total);
        }

        /// <summary>After the battle the losses fall on the systems that took part.</summary>
        internal void ApplyLosses()
        {
            var taking = Members.Where(IsInReach).ToList();
            foreach (var system in taking) State.AddSystemLosses(system, losses * (1f / taking.Count));
        }

        private bool IsInReach(StarSystemView system) => State.LaneDistance(system, Location) <= ParticipationReach;

        public bool IsMember(StarSystemView system) => Members.Contains(system);

        public bool IsParticipant(StarSystemView system) => IsMember(system) && IsInReach(system);

        /// <summary>A colonized system of the leader's faction that no fleet holds yet may be asked to join.</summary>
        public bool IsPossibleMember(StarSystemView system) =>
            system.IsColonized && !IsMember(system) && !State.IsInAnyFleet(system) &&
            (system.RulingHouse == Leader.House || Leader.Faction != null && system.Faction == Leader.Faction);

        public bool IsPossibleParticipant(StarSystemView system) => IsPossibleMember(system) && IsInReach(system);

        /// <summary>Could join later: a system of the leader's league outside its faction. Otherwise says why not.</summary>
        public bool IsPossibleEventualMember(StarSystemView system, LazyText invalidReason)
        {
            if (IsPossibleMember(system)) return true;
            if (!system.IsColonized) invalidReason.Append(system, " is not colonized");
            else if (State.IsInAnyFleet(system)) invalidReason.Append(system, " already takes a side");
            else if (Leader.League != null && system.League == Leader.League) return true;
            else invalidReason.Append(system.CurrentRuler, " is not in the realm of ", Leader);
            return false;
        }

        public FleetStrength CalculateParticipationStrength(StarSystemView system) =>
            IsInReach(system) ? State.SystemStrength(system) : FleetStrength.Zero;

        public LazyText ExplainParticipationStrength(StarSystemView system) => IsInReach(system)
            ? LazyText.Get(system, " is within ", ParticipationReach, " lanes of ", Location, " and brings ", State.SystemStrength(system))
            : LazyText.Get(system, " is too far from ", Location, " to take part; it can only support");

        public LazyText ExplainStrength()
        {
            var text = LazyText.Get("Strength: ", Strength);
            foreach (var system in Members.Where(IsInReach)) text.Append(System.Environment.NewLine, system, ": ", State.SystemStrength(system));
            if (MercenaryStrength != FleetStrength.Zero) text.Append(System.Environment.NewLine, "Mercenaries: ", MercenaryStrength);
            if (losses != FleetStrength.Zero) text.Append(System.Environment.NewLine, "Losses: -", losses);
            return text;
        }

        private PooledList<CharacterView> Rulers(IEnumerable<StarSystemView> systems, bool includeLeader)
        {
            var list = PooledList<CharacterView>.Get();
            foreach (var ruler in systems.Select(s => s.CurrentRuler).Where(r => r != null).Distinct())
                if (includeLeader || ruler != Leader) list.Add(ruler);
            return list;
        }

        public PooledList<CharacterView> GetParticipants(bool includeLeader) => Rulers(Members.Where(IsInReach), includeLeader);

        public PooledList<CharacterView> GetNonParticipantMembers(bool includeLeader) => Rulers(Members.Where(s => !IsInReach(s)), includeLeader);

        /// <summary>The heads of the houses whose systems joined.</summary>
        public PooledList<CharacterView> GetAllies(bool includeLeader)
        {
            var list = PooledList<CharacterView>.Get();
            foreach (var head in Members.Select(s => s.RulingHouse?.CurrentHead).Where(h => h != null).Distinct())
                if (includeLeader || head.House != Leader.House) list.Add(head);
            return list;
        }

        /// <summary>The systems that joined and those that could still join.</summary>
        public PooledList<StarSystemView> GetAllRelevantHomeSystems()
        {
            var list = PooledList<StarSystemView>.Get();
            list.AddRange(Members);
            list.AddRange(State.StarSystems.Where(IsPossibleMember));
            return list;
        }
    }
}
