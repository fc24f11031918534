// Stand-in for the Star Dynasties engine: the state's part for updates and decisions: the log of what
// happened, the player's queue of updates and decisions still to be seen, and the plain rules that raise
// them: actions done, battles and conquests, the heir's marriage.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Actions;
using Telmetra.StarDynasties.Engine.Evaluator;
using Telmetra.StarDynasties.Engine.GameplayComponents.MessageGroups;
using Telmetra.StarDynasties.Engine.Orders;
using Telmetra.StarDynasties.Engine.Simulation.Combat.CombatResolution;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.SocialStatus;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Modes.Main;
using Telmetra.StarDynasties.Engine.Currencies;
using Telmetra.StarDynasties.Engine.State.History;
using Telmetra.StarDynasties.Engine.Views.Events;
using Telmetra.StarDynasties.Engine.Simulation.Character;

namespace Telmetra.StarDynasties.Engine.StandIn
{
    public partial class GameState
    {
        internal readonly UpdateHistory UpdateLog = new UpdateHistory();
        /// <summary>What the player still has to see, in order.</summary>
        internal readonly List<QueuedItem> PlayerQueue = new List<QueuedItem>();
        /// <summary>Set by the game: shows the head of the queue when it is not being shown yet.</summary>
        internal PlayerQueueChangedHandler PlayerQueueChanged;
        /// <summary>Set by the game: the battle an action of the player's prepared is called off (the buildup ended without a fight).</summary>
        internal Action PlayerActionOver;
        /// <summary>The update that led to the battle being fought, if any.</summary>
        internal VisibleUpdate CombatCause;
        /// <summary>When each house was last taxed.</summary>
        internal readonly Dictionary<HouseView, int> LastTaxed = new Dictionary<HouseView, int>();

        internal VisibleUpdate AddUpdate(string name, StarSystemView location, int importance, object[] summary,
            object[] description = null, VisibleUpdate cause = null, params string[] parameters)
        {
            var update = new VisibleUpdate(name, new WorldTime(Tick, UpdateLog.Count + 1), location, importance, summary, summary, description ?? summary, cause, parameters);
            UpdateLog.Add(update);
            Tutorial.Trigger(RevisedTutorial.TutorialEvent.HistoryEvent);
            return update;
        }

        /// <summary>Puts the update (and decision) before the player.</summary>
        internal void ShowPlayer(VisibleUpdate update, DecisionView decision = null, string because = ShownReasons.Realm)
        {
            update.ShownBecause = because;
            PlayerQueue.Add(new QueuedItem(update, decision));
            PlayerQueueChanged?.Invoke();
        }

        internal bool ConcernsPlayer(CharacterView c) => Concern.OfPlayer(this, c);

        internal DecisionView.ChoiceView Choice(DecisionView decision, object[] title, object[] description, Cost cost, Action apply, params CharacterView[] related)
        {
            var choice = new DecisionView.ChoiceView(PlayerCharacter, title, description, cost, apply);
            choice.Related.AddRange(related.Where(r => r != null));
            decision.Choices.Add(choice);
            return choice;
        }

        /// <summary>What a done action changes, and its update.</summary>
        internal void ActionDone(CharacterActionView action, Views.Views.EntityView target)
        {
            var actor = action.Actor;
            var character = CharacterActionView.TargetCharacter(target);
            var system = target as StarSystemView;
            VisibleUpdate update;
            switch (action.Kind)
            {
                case ActionKind.Attack when actor != PlayerCharacter && !ConcernsPlayer(character):
                    update = AddUpdate(UpdateNames.AttackLaunched, system, 3, new object[] { actor, " attacks ", system, "." });
                    update.Involve(actor, 0f).Involve(character, -0.2f);
                    AttackOrder.Start(this, actor, actor, system, update);
                    break;
                case ActionKind.Attack:
                    // The player decides for the player's side, attacking or defending (the realm attacked): first who
                    // commands its fleet; the buildup starts with the choice.
                    bool defending = actor != PlayerCharacter;
                    update = AddUpdate(UpdateNames.CommanderDecision, system, 4, defending
                        ? new object[] { actor, " attacks ", system, ". Who will command the defence?" }
                        : new object[] { actor, " prepares to attack ", system, ". Who will command the fleet?" });
                    var decision = new DecisionView(update);
                    foreach (var member in (defending ? character : actor).House.Members.Where(m => m.IsAlive && m.IsAdult).Take(4))
                    {
                        var commander = member;
                        Choice(decision, new object[] { commander }, new object[] { commander, " commands the fleet." }, new Cost(0f, 0),
                            () =>
                            {
                                AttackOrder.Start(this, actor, defending ? actor : commander, system, update, defending ? commander : null);
                                Tutorial.Trigger(RevisedTutorial.TutorialEvent.Trigger_CommanderDecisionChanged);
                            }, commander);
                    }
                    update.Involve(actor, 0f).Involve(character, -0.2f);
                    ShowPlayer(update, decision, defending ? ShownReasons.Realm : ShownReasons.Order);
                    if (!defending) Tutorial.Trigger(RevisedTutorial.TutorialEvent.WarAttackSystemSelected);
                    break;
                case ActionKind.LevyTax:
                    float tax = Math.Min(CharacterActionView.TaxAmount, character.Wealth);
                    character.Wealth -= tax;
                    actor.Wealth += tax;
                    LastTaxed[system.RulingHouse] = Tick;
                    update = AddUpdate(UpdateNames.TaxLevied, system, 2, new object[] { actor, " levies ", tax.ToString("n0"), " from ", character, " of ", system, "." });
                    update.Involve(actor, 0.05f).Involve(character, -0.2f);
                    update.StatusEventList.Add(new SocialStatusEventView(actor, -1, "levying tax on a vassal"));
                    break;
                case ActionKind.SendGift:
                    character.Wealth += CharacterActionView.GiftAmount;
                    update = AddUpdate(UpdateNames.GiftSent, character.Location, 2, new object[] { actor, " sends a gift to ", character, "." });
                    update.Involve(actor, 0f).Involve(character, 0.2f);
                    break;
                default:
                    update = AddUpdate(UpdateNames.FeastHeld, actor.Location, 2, new object[] { actor, " holds a feast at the court of ", actor.House, "." });
                    update.Involve(actor, 0.1f);
                    foreach (var guest in actor.House.Members.Where(m => m.IsAlive && m != actor).Take(3)) update.Involve(guest, 0.1f);
                    update.StatusEventList.Add(new SocialStatusEventView(actor, 1, "a generous feast"));
                    break;
            }
            foreach (var outcome in action.Outcomes(character))
            {
                update.MoralActOutcomeList.Add(outcome);
                if (outcome.ActType == MoralActType.Crime) AddSecret(actor, character, new object[] { actor, " ordered the attack on ", system, "." });
            }
            if (actor != PlayerCharacter && action.Kind != ActionKind.Attack && character != null && character.House == PlayerHouse) ShowPlayer(update);
        }

        /// <summary>A battle is over: its update, and for a won attack of the player the choice of the new ruler.</summary>
        internal void CombatConcluded(Combat combat)
        {
            bool won = combat.AttackerWon == true;
            var winner = won ? combat.AttackerFleet.Leader : combat.DefenderFleet.Leader;
            var update = AddUpdate(UpdateNames.BattleResult, combat.LocationView, 4,
                new object[] { "The battle at ", combat.LocationView, " is won by ", winner, "." }, null, CombatCause, UpdateNames.IgnoreInPlayerCombat);
            update.Involve(combat.AttackerFleet.Leader, won ? 0.3f : -0.3f).Involve(combat.DefenderFleet.Leader, won ? -0.3f : 0.3f);
            update.StatusEventList.Add(new SocialStatusEventView(winner, 1, "victory in battle"));
            CombatCause = null;
            if (ConcernsPlayer(combat.AttackerFleet.Leader) || ConcernsPlayer(combat.DefenderFleet.Leader)) ShowPlayer(update);
            if (won && combat.AttackerFleet.Leader == PlayerCharacter) DetermineRuler(combat.LocationView, update);
        }

        private void DetermineRuler(StarSystemView system, VisibleUpdate cause)
        {
            var update = AddUpdate(UpdateNames.DetermineRulerDecision, system, 4, new object[] { system, " is yours. Who will rule it?" }, null, cause);
            var decision = new DecisionView(update);
            Choice(decision, new object[] { "Rule it yourself" }, new object[] { PlayerHouse, " keeps ", system, "." }, new Cost(0f, 0), () => { }, PlayerCharacter);
            foreach (var house in Houses.Where(h => h != PlayerHouse && h.Faction == PlayerFaction && h.CurrentHead != null).Take(3))
            {
                var granted = house;
                var choice = Choice(decision, new object[] { "Grant it to ", granted }, new object[] { granted, " will rule ", system, " as your vassal." },
                    new Cost(0f, 0), () => system.RulingHouse = granted, granted.CurrentHead);
                choice.Outcomes.Add(new MoralActOutcomeView(PlayerCharacter, granted.CurrentHead, MoralActType.Favour, 2));
            }
            update.Involve(PlayerCharacter, 0.3f);
            ShowPlayer(update, decision);
        }

        /// <summary>A system changed hands by force.</summary>
        internal void Conquered(StarSystemView system, CharacterView winner, CharacterView loser)
        {
            var summary = loser == null ? new object[] { winner, " has annexed ", system, "." } : new object[] { winner, " has annexed ", system, " from ", loser, "." };
            var update = AddUpdate(UpdateNames.Annexation, system, 3, summary);
            update.Involve(winner, 0.3f).Involve(loser, -0.5f);
            update.MoralActOutcomeList.Add(new MoralActOutcomeView(winner, loser, MoralActType.Crime, -2));
            AddSecret(winner, loser, new object[] { winner, " took ", system, " by force." });
            if (winner != PlayerCharacter && (ConcernsPlayer(winner) || ConcernsPlayer(loser))) ShowPlayer(update);
        }

        /// <summary>A match for the player's unmarried adult heir, chosen by the player.</summary>
        internal void SeekMatchForHeir()
        {
            var heir = PlayerHouse?.Heir;
            if (heir == null || !heir.IsAdult || heir.IsMarried) return;
            var partners = Characters.Where(c => c.IsAlive && c.IsAdult && !c.IsMarried && c.House != PlayerHouse && c.Sex != heir.Sex)
                .OrderBy(c => Math.Abs(c.AgeInYears - heir.AgeInYears)).Take(3).ToList();
            if (partners.Count == 0) return;
            var update = AddUpdate(UpdateNames.MarriageDecision, heir.Location, 3, new object[] { "A match is sought for ", heir, "." });
            update.Involve(heir, 0f);
            var decision = new DecisionView(update);
            foreach (var partner in partners)
            {
                var p = partner;
                Choice(decision, new object[] { "Marry ", p }, new object[] { heir, " marries ", p, " of ", p.House, "." }, new Cost(10f, 0), () => Marry(heir, p), p);
            }
            Choice(decision, new object[] { "Not now" }, new object[] { heir, " stays unmarried for now." }, new Cost(0f, 0), () => { });
            ShowPlayer(update, decision);
        }

        /// <summary>The rules of a turn for this part of the state; world time has just advanced.</summary>
        internal void RunTurnRules() => Tempus.TurnRules.Run(this);

        /// <summary>What happened since the last turn began: this turn's updates.</summary>
        internal List<VisibleUpdate> TurnSummary() => UpdateLog.OfTurn(Tick);
    }
}
