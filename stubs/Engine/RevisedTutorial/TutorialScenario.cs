// Stand-in for the Star Dynasties engine: the guided scenario's happenings: what the game raises in a tutorial game
// once a lesson opens (a lock opened, or an event the tutorial gives as a lesson's message closes), made from the
// scenario's galaxy (its entities in TutorialDataKey): a vassal's raid complained of and judged, a council seat, the
// heir's match, a crime charged, the war on the target's faction, a visitor caught spying, a colony's collapse, a
// secret uncovered, an illness. Each happens once. And the game's honor: a matter that puts the player's honor at
// stake, set before the player.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Currencies;
using Telmetra.StarDynasties.Engine.Simulation.Morality;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Updates;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.RevisedTutorial
{
    internal static class TutorialScenario
    {
        private static readonly Dictionary<string, Action<GameState>> Happening = new Dictionary<string, Action<GameState>>
        {
            ["Grievance"] = Grievance, ["Judgment"] = Judgment, ["Council"] = Council, ["War"] = War, ["Match"] = Match, ["Charge"] = Charge,
            ["Visitor"] = Visitor, ["Collapse"] = Collapse, ["Secret"] = Secret, ["Illness"] = Illness,
        };

        /// <summary>What a lock's opening brings at the turn's end, once the player has taken in the lesson ...</summary>
        private static readonly Dictionary<TutorialLock, string> AtTurnEnd = new Dictionary<TutorialLock, string>
        {
            [TutorialLock.Honor] = "Grievance", [TutorialLock.SendMarriageReportAction] = "Match",
        };

        /// <summary>... or at once.</summary>
        private static readonly Dictionary<TutorialLock, string> AtOnce = new Dictionary<TutorialLock, string>
        {
            [TutorialLock.Councillor] = "Council", [TutorialLock.Battles] = "War",
        };

        /// <summary>What comes at once after the event the tutorial gives as a lesson ends.</summary>
        private static readonly Dictionary<TutorialEvent, string> AfterEvent = new Dictionary<TutorialEvent, string>
        {
            [TutorialEvent.ProposeMarriageAction] = "Charge", [TutorialEvent.ViewLedger] = "Collapse",
            [TutorialEvent.Trigger_SystemRebellionPopupClosed] = "Secret", [TutorialEvent.Trigger_CharactersSelectionUpdatePopped] = "Illness",
        };

        /// <summary>The honor lesson opens twice, and each time something comes at the turn's end: first the complaint (the
        /// lesson then waits to be opened again), then the judgment.</summary>
        internal static void Unlocked(GameState state, TutorialLock tutorialLock)
        {
            var happenings = state.Tutorial.Happenings;
            if (tutorialLock == TutorialLock.Honor && happenings.TryGetValue("Grievance", out bool complained) && complained) happenings.TryAdd("Judgment", false);
            else if (AtTurnEnd.TryGetValue(tutorialLock, out var due)) happenings.TryAdd(due, false);
            if (AtOnce.TryGetValue(tutorialLock, out var now)) Happen(state, now);
        }

        internal static void Triggered(GameState state, TutorialEvent tutorialEvent)
        {
            if (AfterEvent.TryGetValue(tutorialEvent, out var now)) Happen(state, now);
            // Back from an action or the events, with the war's lessons over and no message open: the visitor comes.
            if (tutorialEvent == TutorialEvent.ExitedSystemMenu && VisitorIsDue(state.Tutorial)) Happen(state, "Visitor");
            // The player's status updated with a matter of honor: the player's honor is at stake.
            if (tutorialEvent == TutorialEvent.PlayerStatusUpdated && state.PlayerQueue.Count > 0 && state.PlayerQueue[0].Update.HasParameter(UpdateNames.HonorAtStake))
                state.Tutorial.Trigger(TutorialEvent.Honor);
        }

        /// <summary>At the end of a turn what is due happens, and the visitor if due.</summary>
        internal static void TurnRules(GameState state)
        {
            var tutorial = state.Tutorial;
            if (!tutorial.IsTutorialGame) return;
            if (VisitorIsDue(tutorial)) tutorial.Happenings.TryAdd("Visitor", false);
            foreach (var due in tutorial.Happenings.Where(h => !h.Value).Select(h => h.Key).ToList()) Happen(state, due);
        }

        /// <summary>The visitor comes once the war's lessons are over (their last lock opened) and no message is open.</summary>
        private static bool VisitorIsDue(TutorialStateManager tutorial) =>
            tutorial.IsUnlocked(TutorialLock.OptimizingLineups) && tutorial.CurrentlyShownMessageType == null;

        private static void Happen(GameState state, string name)
        {
            if (state.Tutorial.Happenings.TryGetValue(name, out bool happened) && happened) return;
            state.Tutorial.Happenings[name] = true;
            Happening[name](state);
        }

        private static StarSystemView Target(GameState state) => state.Tutorial.GetTutorialData(TutorialDataKey.StarSystem) as StarSystemView;

        private static StarSystemView VassalSystem(GameState state) => state.Tutorial.GetTutorialData(TutorialDataKey.VassalSystem) as StarSystemView;

        private static CharacterView Vassal(GameState state) => state.Tutorial.GetTutorialData(TutorialDataKey.Character) as CharacterView;

        /// <summary>Takes up to the amount from one character's wealth to another's; what was taken.</summary>
        private static float Take(CharacterView from, CharacterView to, float amount)
        {
            amount = Math.Max(0f, Math.Min(amount, from.Wealth));
            from.Wealth -= amount;
            to.Wealth += amount;
            return amount;
        }

        /// <summary>The vassal raids the target's system; its leader complains to the player, the vassal's liege.</summary>
        private static void Grievance(GameState state)
        {
            var vassal = Vassal(state);
            var system = Target(state);
            var leader = system?.CurrentLeader;
            if (vassal == null || leader == null) return;
            Take(leader, vassal, system.Loot);
            state.AddSecret(vassal, leader, new object[] { vassal, " raided ", system, "." });
            var complaint = state.AddUpdate(UpdateNames.Complaint, system, 4,
                new object[] { leader, " accuses ", vassal, " of raiding ", system, " and asks you, the liege of ", vassal, ", for justice." },
                null, null, UpdateNames.HonorAtStake);
            complaint.Involve(vassal, 0.1f).Involve(leader, -0.3f).Involve(state.PlayerCharacter, 0f);
            complaint.MoralActOutcomeList.Add(new MoralActOutcomeView(vassal, leader, MoralActType.Crime, -2));
            state.ShowPlayer(complaint);
            state.Tutorial.Lock(TutorialLock.Honor);
        }

        /// <summary>The player judges the vassal's raid: justice for the leader, or mercy for the vassal.</summary>
        private static void Judgment(GameState state)
        {
            var vassal = Vassal(state);
            var system = Target(state);
            var leader = system?.CurrentLeader;
            if (vassal == null || leader == null) return;
            var judgment = state.AddUpdate(UpdateNames.Judgment, system, 4,
                new object[] { "Judge the raid of ", vassal, " on ", system, ": justice for ", leader, ", or mercy?" }, null, null, UpdateNames.HonorAtStake);
            judgment.Involve(vassal, 0f).Involve(leader, 0f).Involve(state.PlayerCharacter, 0f);
            var decision = new DecisionView(judgment);
            float loot = Math.Min(system.Loot, vassal.Wealth);
            // What the judgment was, as those concerned hear of it.
            void Judged(object[] summary, float vassalFeels, float leaderFeels)
            {
                var judged = state.AddUpdate(UpdateNames.Judged, system, 3, summary);
                judged.Involve(vassal, vassalFeels).Involve(leader, leaderFeels).Involve(state.PlayerCharacter, 0f);
                state.ShowPlayer(judged);
            }
            state.Choice(decision, new object[] { "Justice: ", vassal, " pays back ", loot.ToString("n0") }, new object[] { vassal, " returns what was taken from ", leader, "." },
                new Cost(0f, 0), () =>
                {
                    Take(vassal, leader, loot);
                    Judged(new object[] { vassal, " pays back ", leader, " for the raid on ", system, "." }, -0.2f, 0.2f);
                }, vassal, leader)
                .Outcomes.Add(new MoralActOutcomeView(state.PlayerCharacter, vassal, MoralActType.ThouShalt, 1));
            state.Choice(decision, new object[] { "Mercy: stand by ", vassal }, new object[] { vassal, " keeps the loot; ", leader, " remembers." },
                new Cost(0f, 0), () => Judged(new object[] { vassal, " keeps the loot of ", system, "; ", leader, " remembers." }, 0.2f, -0.2f), vassal, leader)
                .Outcomes.Add(new MoralActOutcomeView(state.PlayerCharacter, leader, MoralActType.ThouShaltNot, -1));
            state.ShowPlayer(judgment, decision);
        }

        /// <summary>The war lesson: the player's faction is at war with the faction that holds the target now.</summary>
        private static void War(GameState state)
        {
            var enemy = Target(state)?.Faction;
            if (enemy != null && state.PlayerFaction != null && enemy != state.PlayerFaction) state.SetWar(state.PlayerFaction, enemy, true);
        }

        /// <summary>The player's house has a council seat to fill: the first area with no councillor.</summary>
        private static void Council(GameState state)
        {
            var house = state.PlayerHouse;
            var candidates = house.Members.Where(m => m.IsAdult && !m.IsHead).ToList();
            if (candidates.Count == 0) return;
            var area = Enum.GetValues(typeof(HouseRole)).Cast<HouseRole>().First(r => !house.Councillors.ContainsKey(r) || !house.Councillors[r].IsAlive);
            var update = state.AddUpdate(UpdateNames.CouncilSeat, house.HomeSystem, 3,
                new object[] { "The council of ", house, " has no ", area.ToString(), " councillor. Who will take the seat?" });
            update.Involve(state.PlayerCharacter, 0f);
            var decision = new DecisionView(update);
            foreach (var candidate in candidates)
            {
                var c = candidate;
                state.Choice(decision, new object[] { c, " (", area.ToString(), " ", c.GetSkill(area), ")" }, new object[] { c, " sits on the council for ", area.ToString(), "." },
                    new Cost(0f, 0), () => house.Councillors[area] = c, c);
            }
            state.ShowPlayer(update, decision);
        }

        /// <summary>A match for the heir: a marriage for an adult, a betrothal to a child of like age for a child.</summary>
        private static void Match(GameState state)
        {
            var heir = state.PlayerHouse?.Heir;
            if (heir == null || heir.IsMarried || heir.Betrothed != null) return;
            var partners = state.Characters.Where(c => c.IsAlive && c.IsAdult == heir.IsAdult && !c.IsMarried && c.Betrothed == null && c.House != state.PlayerHouse && c.Sex != heir.Sex)
                .OrderBy(c => Math.Abs(c.AgeInYears - heir.AgeInYears)).ThenBy(c => c.ID).Take(3).ToList();
            if (partners.Count == 0) return;
            var update = state.AddUpdate(UpdateNames.MarriageDecision, heir.Location, 3,
                heir.IsAdult ? new object[] { "A match is sought for ", heir, "." } : new object[] { "A match is sought for ", heir, ", to marry when of age." });
            update.Involve(heir, 0f);
            var decision = new DecisionView(update);
            foreach (var partner in partners)
            {
                var p = partner;
                if (heir.IsAdult) state.Choice(decision, new object[] { "Marry ", p }, new object[] { heir, " marries ", p, " of ", p.House, "." }, new Cost(10f, 0), () => state.Marry(heir, p), p);
                else state.Choice(decision, new object[] { "Betroth to ", p }, new object[] { heir, " is betrothed to ", p, " of ", p.House, "." }, new Cost(10f, 0), () => state.Betroth(heir, p), p);
            }
            state.Choice(decision, new object[] { "Not now" }, new object[] { heir, " stays unpromised for now." }, new Cost(0f, 0), () => { });
            state.ShowPlayer(update, decision);
        }

        /// <summary>The target's leader raids the vassal's system and is charged before the player, the vassal's liege.</summary>
        private static void Charge(GameState state)
        {
            var criminal = Target(state)?.CurrentLeader;
            var victim = Vassal(state);
            var system = VassalSystem(state);
            if (criminal == null || victim == null || system == null) return;
            Take(victim, criminal, system.Loot);
            state.AddSecret(criminal, victim, new object[] { criminal, " raided ", system, "." });
            var update = state.AddUpdate(UpdateNames.Charged, system, 4, new object[] { criminal, " is charged with raiding ", system, " of ", victim, "." });
            update.Involve(criminal, 0f).Involve(victim, -0.3f).Involve(state.PlayerCharacter, 0f);
            update.MoralActOutcomeList.Add(new MoralActOutcomeView(criminal, victim, MoralActType.Crime, -2));
            state.ShowPlayer(update);
        }

        /// <summary>A member of the house of the spy's system visits the player's home and is caught spying.</summary>
        private static void Visitor(GameState state)
        {
            var house = (state.Tutorial.GetTutorialData(TutorialDataKey.CaptureSpySystem) as StarSystemView)?.RulingHouse;
            var visitor = house?.Members.Where(m => m.IsAdult).OrderBy(m => m.IsHead).ThenBy(m => m.ID).FirstOrDefault();
            var home = state.PlayerHomeSystem;
            if (visitor == null || home == null) return;
            visitor.Location = home;
            state.AddSecret(visitor, state.PlayerCharacter, new object[] { visitor, " spied on ", state.PlayerCharacter, " at ", home, "." });
            var update = state.AddUpdate(UpdateNames.VisitorReport, home, 3, new object[] { visitor, " of ", house, " visits ", home, " and is caught spying." });
            update.Involve(visitor, -0.2f).Involve(state.PlayerCharacter, 0f);
            update.MoralActOutcomeList.Add(new MoralActOutcomeView(visitor, state.PlayerCharacter, MoralActType.Crime, -1));
            state.ShowPlayer(update);
        }

        /// <summary>The economy of the war's target collapses: its infrastructure falls to one.</summary>
        private static void Collapse(GameState state)
        {
            var system = Target(state);
            if (system == null || !system.IsColonized) return;
            system.InfrastructureLevel = Math.Min(system.InfrastructureLevel, 1);
            var update = state.AddUpdate(UpdateNames.EconomicCollapse, system, 3, new object[] { "The economy of ", system, " collapses after the war: its infrastructure falls to 1." });
            update.Involve(system.CurrentRuler, -0.3f).Involve(state.PlayerCharacter, 0f);
            state.ShowPlayer(update);
        }

        /// <summary>The ruler of the spy's system plots against the vassal, and the player's agents uncover it.</summary>
        private static void Secret(GameState state)
        {
            var plotter = (state.Tutorial.GetTutorialData(TutorialDataKey.CaptureSpySystem) as StarSystemView)?.CurrentRuler;
            var victim = Vassal(state);
            if (plotter == null || victim == null) return;
            state.AddSecret(plotter, victim, new object[] { plotter, " plotted against ", victim, "." });
            var update = state.AddUpdate(UpdateNames.SecretBecomeAware, victim.Location, 3,
                new object[] { "Your agents uncover a secret: ", plotter, " plotted against ", victim, "." });
            update.Involve(plotter, 0f).Involve(victim, -0.2f).Involve(state.PlayerCharacter, 0f);
            state.ShowPlayer(update);
        }

        /// <summary>The eldest member of the player's house falls ill.</summary>
        private static void Illness(GameState state)
        {
            var sick = state.PlayerHouse?.Members.Where(m => m.IllSince == null).OrderBy(m => m.BirthTick).FirstOrDefault();
            if (sick == null) return;
            sick.IllSince = state.Tick;
            var update = state.AddUpdate(UpdateNames.BecameIll, sick.Location, 3, new object[] { sick, " has fallen ill." });
            update.Involve(sick, -0.3f);
            state.ShowPlayer(update);
        }
    }
}
