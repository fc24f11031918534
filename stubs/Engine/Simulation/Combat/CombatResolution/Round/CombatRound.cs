// Stand-in for the Star Dynasties engine: one round of a battle: both sides pick a tactic, counter each
// other's effects, roll their effectiveness and deal damage by kind of vessel.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Military;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution.Round
{
    public partial class CombatRound
    {
        private readonly Combat combat;
        private bool resolved;

        internal CombatRound(Combat combat, int number)
        {
            this.combat = combat;
            RoundNumber = number;
        }

        public int RoundNumber { get; }
        public Tactic AttackerTactic { get; private set; }
        public Tactic DefenderTactic { get; private set; }
        public CounterStepResult CounterStep { get; } = new CounterStepResult();
        public DamageStepResult DamageStep { get; private set; }
        public PostDamageStepResult PostDamageStep { get; } = new PostDamageStepResult();

        /// <summary>Raised with the player's tactics and the enemy's chosen one.</summary>
        public event Action<IList<Tactic>, IList<Tactic>> PlayerSelectTacticRequested;
        public event Action RoundCompleted;

        public IList<Tactic> GetTacticList(bool isAttacker)
        {
            var chosen = isAttacker ? AttackerTactic : DefenderTactic;
            return chosen != null ? new[] { chosen } : Tactic.All;
        }

        /// <summary>The AI's rule: counter the enemy's last tactic if it can, else assault; retreat when far weaker.</summary>
        private Tactic ChooseAI(FleetView own, FleetView enemy, Tactic enemyLast)
        {
            if (own.Strength.Total < enemy.Strength.Total * 0.25f) return Tactic.All.First(t => t.IsRetreat);
            if (enemyLast != null)
            {
                var counter = Tactic.All.FirstOrDefault(t => t.CountersTactic(enemyLast));
                if (counter != null) return counter;
            }
            return Tactic.All[combat.Random.Next(Tactic.All.Count - 1)];
        }

        internal void RequestTactics()
        {
            if (resolved || !combat.IsPlayerInvolved) return;
            bool playerAttacks = combat.IsPlayerAttacker;
            var enemyTactic = (playerAttacks ? DefenderTactic : AttackerTactic) ?? (playerAttacks
                ? ChooseAI(combat.DefenderFleet, combat.AttackerFleet, combat.LastAttackerTactic)
                : ChooseAI(combat.AttackerFleet, combat.DefenderFleet, combat.LastDefenderTactic));
            if (playerAttacks) DefenderTactic = enemyTactic; else AttackerTactic = enemyTactic;
            PlayerSelectTacticRequested?.Invoke(Tactic.All, new[] { enemyTactic });
        }

        public void SelectPlayerTactic(Tactic tactic) => Resolve(tactic);

        internal void Resolve(Tactic playerTactic)
        {
            if (resolved) return;
            resolved = true;
            if (combat.IsPlayerAttacker) AttackerTactic = playerTactic;
            else if (combat.IsPlayerInvolved) DefenderTactic = playerTactic;
            AttackerTactic ??= ChooseAI(combat.AttackerFleet, combat.DefenderFleet, combat.LastDefenderTactic);
            DefenderTactic ??= ChooseAI(combat.DefenderFleet, combat.AttackerFleet, combat.LastAttackerTactic);
            combat.LastAttackerTactic = AttackerTactic;
            combat.LastDefenderTactic = DefenderTactic;

            // Counter step: each tactic removes the enemy's effects of the kinds it counters.
            combat.AttackerEffectList.Clear();
            combat.DefenderEffectList.Clear();
            foreach (TacticEffect e in AttackerTactic.EffectList)
                (Array.IndexOf(DefenderTactic.Counters, e.Kind) >= 0 ? CounterStep.AttackerRemovedEffectList : combat.AttackerEffectList).Add(e);
            foreach (TacticEffect e in DefenderTactic.EffectList)
                (Array.IndexOf(AttackerTactic.Counters, e.Kind) >= 0 ? CounterStep.DefenderRemovedEffectList : combat.DefenderEffectList).Add(e);

            DamageStep = new DamageStepResult(combat, combat.AttackerEffectList, combat.DefenderEffectList);
            combat.AttackerFleet.TakeLosses(DamageStep.DefenderDamageDealt.Total);
            combat.DefenderFleet.TakeLosses(DamageStep.AttackerDamageDealt.Total);

            foreach (TacticEffect e in combat.AttackerEffectList.Where(e => ((TacticEffect)e).Kind == TacticEffectKind.Withdraw)) PostDamageStep.AttackerEffectList.Add(e);
            foreach (TacticEffect e in combat.DefenderEffectList.Where(e => ((TacticEffect)e).Kind == TacticEffectKind.Withdraw)) PostDamageStep.DefenderEffectList.Add(e);
            RoundCompleted?.Invoke();
            if (combat.IsPlayerInvolved) combat.Resolution.State.Tutorial.Trigger(RevisedTutorial.TutorialEvent.Trigger_ResolutionScreenOpened);
            else FinishRound();
        }

        public void FinishRound() => combat.RoundFinished(this);

        public sealed class CounterStepResult
        {
            public IList<ITacticEffect> AttackerRemovedEffectList { get; } = new List<ITacticEffect>();
            public IList<ITacticEffect> DefenderRemovedEffectList { get; } = new List<ITacticEffect>();
        }

        public sealed class PostDamageStepResult
        {
            public IList<ITacticEffect> AttackerEffectList { get; } = new List<ITacticEffect>();
            public IList<ITacticEffect> DefenderEffectList { get; } = new List<ITacticEffect>();
        }

        /// <summary>
        /// Each side rolls 0 to 0.5 (plus roll bonuses); every kind of vessel deals its strength times
        /// (0.1 + roll), raised by the side's damage bonuses and lowered by the enemy's damage reductions;
        /// what it destroys is spread over the enemy's kinds of vessel.
        /// </summary>
        public sealed class DamageStepResult
        {
            internal DamageStepResult(Combat combat, IList<ITacticEffect> attackerEffects, IList<ITacticEffect> defenderEffects)
            {
                AttackerStartFleetStrength = combat.AttackerFleet.Strength;
                DefenderStartFleetStrength = combat.DefenderFleet.Strength;
                BaseAttackerDamageRoll = (float)combat.Random.NextDouble() * 0.5f;
                BaseDefenderDamageRoll = (float)combat.Random.NextDouble() * 0.5f;
                AttackerDamageRoll = Roll(BaseAttackerDamageRoll, attackerEffects, AttackerDamageRollEffectList);
                DefenderDamageRoll = Roll(BaseDefenderDamageRoll, defenderEffects, DefenderDamageRollEffectList);
                AttackerDamageDealt = Deal(AttackerStartFleetStrength, DefenderStartFleetStrength, AttackerDamageRoll, attackerEffects, defenderEffects,
                    BaseAttackerDamageDealtByType, AttackerDamageDealtByType, AttackerDamageDealtEffectList, AttackerDirectDamageDealtEffectList, out float aDirect);
                AttackerDirectDamageDealt = aDirect;
                DefenderDamageDealt = Deal(DefenderStartFleetStrength, AttackerStartFleetStrength, DefenderDamageRoll, defenderEffects, attackerEffects,
                    BaseDefenderDamageDealtByType, DefenderDamageDealtByType, DefenderDamageDealtEffectList, DefenderDirectDamageDealtEffectList, out float dDirect);
                DefenderDirectDamageDealt = dDirect;
            }

            private static float Roll(float baseRoll, IList<ITacticEffect> effects, IList<ITacticEffect> used)
            {
                float roll = baseRoll;
                foreach (TacticEffect e in effects)
                    if (e.Kind == TacticEffectKind.RollBonus) { roll += e.Amount; used.Add(e); }
                return roll;
            }

            /// <summary>What each kind of vessel destroys, spread over the enemy's kinds of vessel as they stand.</summary>
            private static FleetStrength Deal(FleetStrength start, FleetStrength enemy, float roll, IList<ITacticEffect> own, IList<ITacticEffect> enemyEffects,
                FleetStrength[] baseByType, FleetStrength[] byType, IList<ITacticEffect>[] effectsByType, IList<ITacticEffect> directEffects, out float direct)
            {
                float total = 0f;
                direct = 0f;
                var spread = enemy.Total > 0 ? enemy * (1f / enemy.Total) : FleetStrength.Zero;
                for (int i = 0; i < FleetStrength.VesselCount; i++)
                {
                    effectsByType[i] = new List<ITacticEffect>();
                    float dealt = start[(Vessel)i] * (0.1f + roll);
                    baseByType[i] = spread * dealt;
                    float factor = 1f;
                    foreach (TacticEffect e in own)
                        if (e.Kind == TacticEffectKind.DamageBonus) { factor += e.Amount; effectsByType[i].Add(e); }
                    foreach (TacticEffect e in enemyEffects)
                        if (e.Kind == TacticEffectKind.DamageReduction) { factor -= e.Amount; effectsByType[i].Add(e); }
                    byType[i] = baseByType[i] * Math.Max(0f, factor);
                    total += dealt * Math.Max(0f, factor);
                }
                foreach (TacticEffect e in own)
                    if (e.Kind == TacticEffectKind.DirectDamage) { direct += e.Amount; directEffects.Add(e); }
                return spread * (total + direct);
            }

            public FleetStrength AttackerStartFleetStrength { get; }
            public FleetStrength DefenderStartFleetStrength { get; }
            public float BaseAttackerDamageRoll { get; }
            public float BaseDefenderDamageRoll { get; }
            public float AttackerDamageRoll { get; }
            public float DefenderDamageRoll { get; }
            public IList<ITacticEffect> AttackerDamageRollEffectList { get; } = new List<ITacticEffect>();
            public IList<ITacticEffect> DefenderDamageRollEffectList { get; } = new List<ITacticEffect>();
            public FleetStrength AttackerDamageDealt { get; }
            public FleetStrength DefenderDamageDealt { get; }
            public float AttackerDirectDamageDealt { get; }
            public float DefenderDirectDamageDealt { get; }
            public IList<ITacticEffect> AttackerDirectDamageDealtEffectList { get; } = new List<ITacticEffect>();
            public IList<ITacticEffect> DefenderDirectDamageDealtEffectList { get; } = new List<ITacticEffect>();
            public FleetStrength[] BaseAttackerDamageDealtByType { get; } = new FleetStrength[FleetStrength.VesselCount];
            public FleetStrength[] BaseDefenderDamageDealtByType { get; } = new FleetStrength[FleetStrength.VesselCount];
            public FleetStrength[] AttackerDamageDealtByType { get; } = new FleetStrength[FleetStrength.VesselCount];
            public FleetStrength[] DefenderDamageDealtByType { get; } = new FleetStrength[FleetStrength.VesselCount];
            public IList<ITacticEffect>[] AttackerDamageDealtEffectList { get; } = new IList<ITacticEffect>[FleetStrength.VesselCount];
            public IList<ITacticEffect>[] DefenderDamageDealtEffectList { get; } = new IList<ITacticEffect>[FleetStrength.VesselCount];
        }
    }
}
