// Stand-in for the Star Dynasties engine: a character's place among others: social rank, kinship to the
// player's character, importance to the player, and the skills others can see.
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.SocialRank;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        public Rank SocialRank => GetSocialRankAtTime(null);

        /// <summary>4 an archon; 3 a faction's leader or important in an archon's house; 2 a system's ruler or important
        /// in a leading house; 1 important in a ruling house; else a plain member.</summary>
        public Rank GetSocialRankAtTime(WorldTime time)
        {
            var house = GetHouseAtTime(time);
            if (house == null) return Rank.HouseMember;
            var type = house.GetHouseTypeAtTime(time);
            var head = house.GetCharacterAtTime(time);
            bool isHead = head == this, isImportant = !isHead && head != null && (SpouseList.Contains(head) || Father == head || Mother == head);
            if (type == HouseType.Archon) return isHead ? Rank.Archon : isImportant ? Rank.GreatHouseMember : Rank.RankedHouseMember;
            if (type == HouseType.Leader) return isHead ? Rank.GreatHouseMember : isImportant ? Rank.HighHouseMember : Rank.RankedHouseMember;
            if (type == HouseType.Ruler) return isHead ? Rank.HighHouseMember : isImportant ? Rank.RankedHouseMember : Rank.HouseMember;
            return isHead ? Rank.RankedHouseMember : Rank.HouseMember;
        }

        /// <summary>The player's own skew of this character's importance, from -2 to 2.</summary>
        public int ImportanceModifier { get; set; }

        /// <summary>How much this character matters to the player, from 0 to 4.</summary>
        public int Importance => Math.Max(0, Math.Min(4, ImportanceParts().Sum(p => p.Value)));

        private IEnumerable<(string Reason, int Value)> ImportanceParts()
        {
            var pc = State.PlayerCharacter;
            if (pc == null || pc == this) yield break;
            int distance = pc.KinDistanceTo(this);
            if (distance <= 2) yield return ("Close kin", 2 + State.KinImportanceModifier);
            if (House == pc.House) yield return ("Member of your house", 1 + State.HouseMembersImportanceModifier);
            if (IsHead && Faction == pc.Faction) yield return ("Head of a house of your faction", 1);
            if (IsLeader || League?.CurrentArchon == this) yield return ("Leads a realm", 1);
            if (State.OverallImportanceModifier != 0) yield return ("Your overall setting", State.OverallImportanceModifier);
            if (ImportanceModifier != 0) yield return ("Your skew for this character", ImportanceModifier);
        }

        public LazyText ImportanceAnalysis
        {
            get
            {
                var text = LazyText.Get("Importance: ", Importance);
                foreach (var (reason, value) in ImportanceParts()) text.Append(Environment.NewLine, reason, ": ", value > 0 ? "+" : "", value);
                return text;
            }
        }

        /// <summary>A skill as a character panel shows it.</summary>
        public partial class CharacterSkill
        {
            internal CharacterSkill(string name, float level, LazyText modifiers)
            {
                Name = name;
                Level = level;
                Modifiers = modifiers;
            }

            public string Name { get; }

            public float Level { get; }

            public LazyText Modifiers { get; }
        }

        /// <summary>The character's skills, with what raises them (happiness last turn, the house's role).</summary>
        public IEnumerable<CharacterSkill> VisibleSkills =>
            Enum.GetValues(typeof(HouseRole)).Cast<HouseRole>().Select(role =>
            {
                float multiplier = LastHappinessSkillMultiplier;
                var modifiers = LazyText.Empty;
                if (multiplier != 1f) modifiers.Append("Happiness last turn: ", multiplier > 1f ? "+" : "", Math.Round((multiplier - 1f) * 100f), "%");
                return new CharacterSkill(role.ToString(), SkillLevels[(int)role], modifiers);
            });

        /// <summary>What this character is to the player's character ("Father", "Cousin", "Unrelated"...).</summary>
        public string VerbalisedKinRelationshipFromPC
        {
            get
            {
                var pc = State.PlayerCharacter;
                if (pc == null) return "Unrelated";
                if (pc == this) return "You";
                bool male = Sex == BiologicalSex.Male;
                static IEnumerable<CharacterView> ParentsOf(IEnumerable<CharacterView> list) => list.SelectMany(c => new[] { c.Father, c.Mother }).Where(p => p != null).Distinct();
                static IEnumerable<CharacterView> ChildrenOf(IEnumerable<CharacterView> list) => list.SelectMany(c => c.ChildList).Distinct();
                var me = new[] { pc };
                var parents = ParentsOf(me).ToList();
                var grandparents = ParentsOf(parents).ToList();
                var siblings = ChildrenOf(parents).Where(c => c != pc).ToList();
                var parentsSiblings = ChildrenOf(grandparents).Except(parents).ToList();
                if (parents.Contains(this)) return male ? "Father" : "Mother";
                if (pc.ChildList.Contains(this)) return male ? "Son" : "Daughter";
                if (pc.SpouseList.Contains(this)) return male ? "Husband" : "Wife";
                if (siblings.Contains(this)) return male ? "Brother" : "Sister";
                if (grandparents.Contains(this)) return male ? "Grandfather" : "Grandmother";
                if (ChildrenOf(pc.ChildList).Contains(this)) return male ? "Grandson" : "Granddaughter";
                if (parentsSiblings.Contains(this)) return male ? "Uncle" : "Aunt";
                if (ChildrenOf(siblings).Contains(this)) return male ? "Nephew" : "Niece";
                if (ChildrenOf(parentsSiblings).Contains(this)) return "Cousin";
                if (pc.SpouseList.Any(s => s.Father == this || s.Mother == this)) return male ? "Father-in-law" : "Mother-in-law";
                if (pc.ChildList.Any(c => c.SpouseList.Contains(this))) return male ? "Son-in-law" : "Daughter-in-law";
                if (House != null && House == pc.House) return "House member";
                return "Unrelated";
            }
        }
    }
}
