// Stand-in for the Star Dynasties engine: the buildup before a battle. The two fleets take turns: each
// move asks one more star system to join (its ruler answers by the realm rule of FleetView); the
// attacker launches when ready, then the defender has two last moves before the battle starts.
using System;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Simulation.Military;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.Products;
using Telmetra.StarDynasties.Engine.Currencies;

namespace Telmetra.StarDynasties.Engine.Simulation.Combat.Buildup
{
    public partial class CombatBuildupController
    {
        public enum SuccessResult { None, Success, Failure }

        public sealed class BuildupEventLoggedEventArgs : EventArgs
        {
            public LazyText LogText { get; internal set; }
            public StarSystemView Location { get; internal set; }
            public bool IsPlayerEvent { get; internal set; }
            public bool IsPlayerNext { get; internal set; }
            public SuccessResult Result { get; internal set; }
        }

        internal const int DefenderMovesAfterLaunch = 2;
        public FleetStrength MercUnitStrength => Mercenaries.UnitStrength;

        private readonly CombatBuildup owner;
        private readonly StarSystemView target;
        private bool attackerToMove = true;
        private bool waitingForConsume;
        private bool ended;

        internal CombatBuildupController(CombatBuildup owner, FleetView attacker, FleetView defender, StarSystemView target)
        {
            this.owner = owner;
            this.target = target;
            AttackingFleetView = attacker;
            DefendingFleetView = defender;
            HasAttackerSurprise = true;
        }

        public FleetView AttackingFleetView { get; }
        public FleetView DefendingFleetView { get; }
        public bool HasAttackerSurprise { get; private set; }
        public bool HasAttackerLaunched { get; private set; }
        public int PostLaunchDefenderMovesRemaining { get; private set; } = DefenderMovesAfterLaunch;
        public bool IsWaitingForPlayerAction { get; private set; }
        public bool PlayerCanRequest => IsWaitingForPlayerAction && !(PlayerFleet == AttackingFleetView && HasAttackerLaunched);
        public bool PlayerCanRetreat => PlayerFleet != null;

        private FleetView PlayerFleet => AttackingFleetView.IsPlayerAllied ? AttackingFleetView : DefendingFleetView.IsPlayerAllied ? DefendingFleetView : null;
        private FleetView Moving => attackerToMove ? AttackingFleetView : DefendingFleetView;
        private FleetView Other(FleetView fleet) => fleet == AttackingFleetView ? DefendingFleetView : AttackingFleetView;

        public event Action PlayerActionRequested;
        public event Action BuildupEnded;
        public event Action<BuildupEventLoggedEventArgs> BuildupEventLogged;

        public Cost GetMercCost(int units) => Mercenaries.Price(units);

        /// <summary>The player hires mercenaries on its move: it is logged, and the move is the player's again once shown.</summary>
        public void HireMercs(int units)
        {
            var fleet = PlayerFleet;
            if (fleet == null || !IsWaitingForPlayerAction || !GetMercCost(units).CanPay(fleet.Leader)) return;
            GetMercCost(units).Pay(fleet.Leader);
            fleet.MercenaryStrength += MercUnitStrength * units;
            IsWaitingForPlayerAction = false;
            waitingForConsume = true;
            BuildupEventLogged?.Invoke(new BuildupEventLoggedEventArgs
            {
                LogText = LazyText.Get(fleet.Leader, " hires mercenaries of ", MercUnitStrength * units, " strength for ", GetMercCost(units), "."),
                IsPlayerEvent = true, IsPlayerNext = true,
            });
        }

        public void GetJoinText(StarSystemView location, LazyText text, LazyText tooltip)
        {
            var fleet = PlayerFleet ?? AttackingFleetView;
            if (fleet.IsMember(location)) text.Append("Joined");
            else if (Other(fleet).IsMember(location)) text.Append("Enemy");
            else if (fleet.IsPossibleMember(location)) text.Append("Ask to join");
            else text.Append("Cannot join");
            tooltip.Append(location.CurrentRuler, " would bring ", fleet.CalculateParticipationStrength(location), " strength.");
        }

        public void GetDiscoveryPrediction(StarSystemView location, LazyText text, LazyText tooltip)
        {
            text.Append(HasAttackerSurprise ? "Reveals the attack" : "Already revealed");
            tooltip.Append("Asking ", location.CurrentRuler, " to join ends the surprise: the defender learns of the attack and can call its own allies.");
        }

        public void StartBuildup()
        {
            Log(AttackingFleetView, LazyText.Get(AttackingFleetView.Leader, " prepares to attack ", target, "."), target, SuccessResult.None);
        }

        /// <summary>The player's move: ask a star system's ruler to join the player's fleet.</summary>
        public void JoinRequest(StarSystemView location)
        {
            if (!PlayerCanRequest || Moving != PlayerFleet) return;
            IsWaitingForPlayerAction = false;
            Request(PlayerFleet, location);
        }

        /// <summary>The player's LAUNCH (attacker) or PASS (defender).</summary>
        public void FinishBuildup()
        {
            if (!IsWaitingForPlayerAction) return;
            IsWaitingForPlayerAction = false;
            if (PlayerFleet == AttackingFleetView) Launch(); else Pass(DefendingFleetView);
        }

        public void Retreat()
        {
            var fleet = PlayerFleet;
            if (fleet == null || ended) return;
            IsWaitingForPlayerAction = false;
            End(false);
            if (fleet == DefendingFleetView) owner.State.Conquer(target, AttackingFleetView.Leader);
        }

        public void BuildupEventLogConsumed()
        {
            if (!waitingForConsume || ended) return;
            waitingForConsume = false;
            NextMove();
        }

        private void Request(FleetView fleet, StarSystemView location)
        {
            bool joins = fleet.IsPossibleMember(location);
            if (joins) fleet.Join(location);
            if (fleet == AttackingFleetView) HasAttackerSurprise = false;
            var text = LazyText.Get(fleet.Leader, " asks ", location.CurrentRuler, " of ", location, joins ? " to join: they agree." : " to join: they refuse.");
            Log(fleet, text, location, joins ? SuccessResult.Success : SuccessResult.Failure);
        }

        private void Launch()
        {
            HasAttackerLaunched = true;
            HasAttackerSurprise = false;
            Log(AttackingFleetView, LazyText.Get(AttackingFleetView.Leader, " launches the attack on ", target, "."), target, SuccessResult.None);
        }

        private void Pass(FleetView fleet) => Log(fleet, LazyText.Get(fleet.Leader, " waits."), null, SuccessResult.None);

        /// <summary>Logs a move; the next move follows when the front-end has shown it.</summary>
        private void Log(FleetView mover, LazyText text, StarSystemView location, SuccessResult result)
        {
            if (mover == DefendingFleetView && HasAttackerLaunched) PostLaunchDefenderMovesRemaining--;
            if (!HasAttackerSurprise && !HasAttackerLaunched) attackerToMove = mover != AttackingFleetView;
            else attackerToMove = !HasAttackerLaunched;
            waitingForConsume = true;
            var args = new BuildupEventLoggedEventArgs
            {
                LogText = text, Location = location, Result = result,
                IsPlayerEvent = mover == PlayerFleet,
                IsPlayerNext = !IsOver && Moving == PlayerFleet,
            };
            BuildupEventLogged?.Invoke(args);
            if (PlayerFleet == null) BuildupEventLogConsumed();
        }

        private bool IsOver => HasAttackerLaunched && PostLaunchDefenderMovesRemaining <= 0;

        private void NextMove()
        {
            if (IsOver)
            {
                End(true);
                return;
            }
            var fleet = Moving;
            if (fleet == PlayerFleet)
            {
                IsWaitingForPlayerAction = true;
                PlayerActionRequested?.Invoke();
                return;
            }
            // The AI's rule: ask the strongest system that would join; the attacker launches once it
            // is stronger than the defender or has no one left to ask; the defender otherwise waits.
            var candidate = fleet.GetAllRelevantHomeSystems().Where(fleet.IsPossibleMember)
                .OrderByDescending(s => fleet.CalculateParticipationStrength(s).Total).FirstOrDefault();
            if (fleet == AttackingFleetView && (HasAttackerLaunched || candidate == null || fleet.Strength > Other(fleet).Strength * 1.25f)) Launch();
            else if (candidate != null && !(fleet == AttackingFleetView && HasAttackerLaunched)) Request(fleet, candidate);
            else Pass(fleet);
        }

        private void End(bool fight)
        {
            ended = true;
            IsWaitingForPlayerAction = false;
            owner.Ended(this);
            BuildupEnded?.Invoke();
            if (fight) owner.State.CombatResolution.Start(AttackingFleetView, DefendingFleetView, target);
            else owner.State.PlayerActionOver?.Invoke();
        }
    }
}
