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
        public const string Complaint = "MoralitySys.Grievances.ComplaintUpdate";
        public const string Judgment = "MoralitySys.Grievances.JudgmentDecisionUpdate";
        public const string Judged = "MoralitySys.Grievances.JudgedUpdate";
        public const string CouncilSeat = "Roles.ChangeOrAppointCouncilMemberDecisionUpdate";
        public const string Charged = "MoralitySys.Charging.ChargedUpdate";
        public const string VisitorReport = "General.VisitorReportUpdate";
        public const string EconomicCollapse = "EconomySys.EconomicCollapseUpdate";
        public const string SecretBecomeAware = "SecuritySys.SecretBecomeAwareUpdate";
        public const string BecameIll = "HealthSys.BecameIllUpdate";
        /// <summary>The parameter of updates and decisions that put the player's honor at stake.</summary>
        public const string HonorAtStake = "HonorAtStake";
        /// <summary>The parameter of updates the front-end skips while the player is in a combat buildup.</summary>
        public const string IgnoreInPlayerCombat = "IgnoreInPlayerCombat";
    }
}
