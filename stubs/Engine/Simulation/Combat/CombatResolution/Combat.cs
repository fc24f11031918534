// Stand-in for the Star Dynasties engine: one battle between two fleets at a star system, fought in rounds.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution
{
    public partial class Combat
    {
        internal const int MaxRounds = 6;

        internal readonly CombatResolution Resolution;
        internal readonly Random Random;
        private CombatRound round;
        private bool finished;
        internal Tactic LastAttackerTactic, LastDefenderTactic;

        internal Combat(CombatResolution resolution, FleetView attacker, FleetView defender, StarSystemView location)
        {
            Resolution = resolution;
            AttackerFleet = attacker;
            DefenderFleet = defender;
            LocationView = location;
            Random = new Random(location.ID * 7919 + attacker.Leader.ID);
        }

        public StarSystemView LocationView { get; }
        public FleetView AttackerFleet { get; }
        public FleetView DefenderFleet { get; }
        public HouseView AttackingHouseView => AttackerFleet.Leader.House;
        public HouseView DefendingHouseView => DefenderFleet.Leader.House;
        public CharacterView AttackingCommanderView => AttackerFleet.Commander ?? AttackerFleet.Leader;
        public CharacterView DefendingCommanderView => DefenderFleet.Commander ?? DefenderFleet.Leader;
        public bool IsPlayerAttacker => AttackerFleet.IsPlayerAllied;
        internal bool IsPlayerInvolved => AttackerFleet.IsPlayerAllied || DefenderFleet.IsPlayerAllied;

        /// <summary>The effects of this round's tactics that were not countered.</summary>
        public IList<ITacticEffect> AttackerEffectList { get; } = new List<ITacticEffect>();
        public IList<ITacticEffect> DefenderEffectList { get; } = new List<ITacticEffect>();

        /// <summary>Null until the combat ends; then whether the attacker won.</summary>
        internal bool? AttackerWon { get; private set; }

        public event Action<CombatRound> RoundStarting;
        public event Action<bool> CombatFinished;

        public void StartCombat() => BeginRound(1);

        private void BeginRound(int number)
        {
            round = new CombatRound(this, number);
            RoundStarting?.Invoke(round);
            if (!IsPlayerInvolved) round.Resolve(null);
        }

        /// <summary>Asks for the player's tactic; the AI sides pick theirs at once.</summary>
        public void StartNextRound() => round?.RequestTactics();

        /// <summary>Called by the round when it is finished: another round or the end.</summary>
        internal void RoundFinished(CombatRound finishedRound)
        {
            if (finished) return;
            bool attackerGone = AttackerFleet.Strength.Total <= 0.01f || finishedRound.AttackerTactic.IsRetreat;
            bool defenderGone = DefenderFleet.Strength.Total <= 0.01f || finishedRound.DefenderTactic.IsRetreat;
            if (!attackerGone && !defenderGone && finishedRound.RoundNumber < MaxRounds)
            {
                BeginRound(finishedRound.RoundNumber + 1);
                return;
            }
            finished = true;
            AttackerWon = !attackerGone && (defenderGone || AttackerFleet.Strength > DefenderFleet.Strength);
            CombatFinished?.Invoke(AttackerWon.Value);
            if (IsPlayerInvolved) Resolution.State.Tutorial.Trigger(RevisedTutorial.TutorialEvent.Trigger_ResolutionScreenOpened);
            else FinishCombat();
        }

        /// <summary>Applies the outcome to the game state.</summary>
        public void FinishCombat() => Resolution.Conclude(this);
    }
}
