// Stand-in for the Star Dynasties engine: the names of the updates the stand-in raises (the tutorial reads some).
namespace Telmetra.StarDynasties.Engine.Updates
{
    internal static class UpdateNames
    {
        public const string CommanderDecision = "Combat.Assign.CommanderDecisionUpdate";
        public const string AttackLaunched = "Combat.AttackLaunchedUpdate";
        public const string BattleResult = "Combat.BattleResultUpdate";
        public const string DetermineRulerDecision = "Politics.Wars.SystemConquered.DetermineRulerDecisionUpdate";
        public const string Annexation = "Politics.Wars.SystemConquered.UnjustifiedAnnexationUpdate";
        public const string MarriageDecision = "Marriage.ChooseMarriagePartnerDecisionUpdate";
        public const string TaxLevied = "EconomySys.TaxLeviedUpdate";
        public const string GiftSent = "Diplomacy.GiftSentUpdate";
        public const string FeastHeld = "Court.FeastHeldUpdate";
        public const string Birth = "Family.BirthUpdate";
        public const string Death = "HealthSys.DeathUpdate";
        public const string StoryEvent = "Debug.StoryEventUpdate";
        /// <summary>The parameter of updates the front-end skips while the player is in a combat buildup.</summary>
        public const string IgnoreInPlayerCombat = "IgnoreInPlayerCombat";
    }
}
