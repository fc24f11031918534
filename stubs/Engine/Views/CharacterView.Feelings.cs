// Stand-in for the Star Dynasties engine: a character's feelings: happiness, approval of others, reputation,
// computed when asked from plain rules over the state (kin, house, liege, wars, traits, age, illness).
using System;
using System.Collections.Generic;
using System.Linq;
using Telmetra.StarDynasties.Engine.Simulation.Emotion;
using Telmetra.StarDynasties.Engine.StandIn;
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        private static readonly ImageRef FamilyIcon = new ImageRef("icon_family", new RGBColor(0.4f, 0.9f, 0.4f));
        private static readonly ImageRef PowerIcon = new ImageRef("icon_power", new RGBColor(1f, 0.85f, 0.2f));
        private static readonly ImageRef WarIcon = new ImageRef("icon_military", new RGBColor(1f, 0.3f, 0.3f));
        private static readonly ImageRef TraitIcon = new ImageRef("icon_trait", new RGBColor(0.6f, 0.6f, 1f));
        private static readonly ImageRef HealthIcon = new ImageRef("icon_health", new RGBColor(1f, 0.5f, 0.5f));

        /// <summary>What each trait does to a character's reputation.</summary>
        private static readonly Dictionary<string, float> TraitReputation = new Dictionary<string, float>
        {
            ["Charming"] = 0.2f, ["Kind"] = 0.1f, ["Honest"] = 0.1f, ["Brave"] = 0.05f, ["Cruel"] = -0.2f, ["Deceitful"] = -0.1f, ["Craven"] = -0.1f,
        };

        private static float Clamp(float value) => Math.Max(-1f, Math.Min(1f, value));

        private static Feeling Sum(string description, List<Feeling> parts) => new Feeling(LazyText.Get(description), parts.Sum(f => f.Intensity), parts);

        /// <summary>The tick the character fell ill, while ill.</summary>
        internal int? IllSince { get; set; }

        /// <summary>The happiness this character had when the last turn ended.</summary>
        public float LastTickHappiness { get; internal set; }

        public float Happiness => Clamp(GetEmotionHierarchy().Sum(f => f.Intensity));

        /// <summary>Happiness on a scale from 0 to 100.</summary>
        public int MappedHappiness() => (int)Math.Round((Happiness + 1f) * 50f);

        public float LastReputationHappinessModifier => LastTickHappiness * 0.1f;

        public float LastHappinessSkillMultiplier => 1f + LastTickHappiness * 0.2f;

        public float LastHappinessScoreMultiplier => 1f + LastTickHappiness * 0.1f;

        public int LastAPHappinessBonus => (int)Math.Round(LastTickHappiness * 2f);

        /// <summary>The feelings the character's happiness is made of: in groups, or else each feeling alone.</summary>
        public IEnumerable<Feeling> GetEmotionHierarchy(bool grouped = true) =>
            grouped ? EmotionGroups() : EmotionGroups().SelectMany(f => f.ChildFeelingList.Count == 0 ? new[] { f } : f.ChildFeelingList);

        private IEnumerable<Feeling> EmotionGroups()
        {
            var family = new List<Feeling>();
            foreach (var spouse in SpouseList)
                family.Add(spouse.IsAlive ? new Feeling(LazyText.Get("Married to ", spouse), 0.15f, null, new[] { FamilyIcon })
                                          : new Feeling(LazyText.Get("Mourns ", spouse), -0.1f, null, new[] { FamilyIcon }));
            foreach (var child in ChildList.Where(c => c.IsAlive).Take(3))
                family.Add(new Feeling(LazyText.Get("Parent of ", child), 0.05f, null, new[] { FamilyIcon }));
            if (family.Count > 0) yield return Sum("Family", family);
            if (House != null)
            {
                var power = new List<Feeling>();
                int systems = House.Systems.Count();
                if (systems > 0) power.Add(new Feeling(LazyText.Get(House, " rules ", systems, systems == 1 ? " system" : " systems"), Math.Min(0.2f, 0.05f * systems), null, new[] { PowerIcon }));
                if (House.IsArchonHouse) power.Add(new Feeling(LazyText.Get(House, " leads ", League), 0.2f, null, new[] { PowerIcon }));
                else if (House.IsLeadingHouse) power.Add(new Feeling(LazyText.Get(House, " leads ", Faction), 0.1f, null, new[] { PowerIcon }));
                if (power.Count > 0) yield return Sum("Standing", power);
            }
            if (Faction != null)
            {
                var wars = State.Factions.Where(f => f != Faction && Faction.AtWarWith(f))
                    .Select(f => new Feeling(LazyText.Get("At war with ", f), -0.1f, null, new[] { WarIcon })).ToList();
                if (wars.Count > 0) yield return Sum("Wars", wars);
            }
            if (AgeInYears > 60) yield return new Feeling(LazyText.Get("Old age"), -0.01f * (AgeInYears - 60), null, new[] { HealthIcon });
            if (IllSince != null) yield return new Feeling(LazyText.Get("Ill"), -0.2f, null, new[] { HealthIcon });
            if (TraitList.Contains("Content")) yield return new Feeling(LazyText.Get("Content"), 0.1f, null, new[] { TraitIcon });
            if (TraitList.Contains("Ambitious") && !IsLeader) yield return new Feeling(LazyText.Get("Ambitious, but leads no faction"), -0.05f, null, new[] { TraitIcon });
        }

        /// <summary>How much this character approves of the other, from -1 to 1.</summary>
        public float ApprovalTo(CharacterView other) => Clamp(OpinionFeelings(other, false).Sum(f => f.Intensity));

        public float ApprovalToPC => State.PlayerCharacter == null ? 0f : ApprovalTo(State.PlayerCharacter);

        public float ApprovalFromPC => State.PlayerCharacter == null ? 0f : State.PlayerCharacter.ApprovalTo(this);

        /// <summary>What this character thinks of the other; null for itself.</summary>
        public CharacterRelationshipView RelationshipTo(CharacterView other) => other == null || other == this ? null : new CharacterRelationshipView(this, other);

        internal IEnumerable<Feeling> OpinionFeelings(CharacterView other, bool withDetails)
        {
            if (other == this) yield break;
            int distance = KinDistanceTo(other);
            if (distance <= 3) yield return new Feeling(LazyText.Get("Kin of ", other), distance == 1 ? 0.4f : distance == 2 ? 0.2f : 0.1f, null, new[] { FamilyIcon });
            else if (House != null && House == other.House) yield return new Feeling(LazyText.Get("Of the same house"), 0.2f, null, new[] { FamilyIcon });
            if (Faction != null && other.IsHead && other.House == Faction.LeadingHouse && other != this) yield return new Feeling(LazyText.Get("Liege"), 0.1f, null, new[] { PowerIcon });
            if (Faction != null && other.Faction != null && Faction.AtWarWith(other.Faction)) yield return new Feeling(LazyText.Get("At war with ", other.Faction), -0.5f, null, new[] { WarIcon });
            var shared = TraitList.Intersect(other.TraitList).ToList();
            var clashing = GameConfig.StartingTraits.Where(t => TraitList.Contains(t.Title) && other.TraitList.Any(o => !t.IsCompatibleTitle(o))).ToList();
            if (shared.Count > 0 || clashing.Count > 0)
            {
                var traits = shared.Select(t => new Feeling(LazyText.Get("Both ", t), 0.05f, null, new[] { TraitIcon }))
                    .Concat(clashing.Select(t => new Feeling(LazyText.Get(t.Title, " against ", other.Name), -0.1f, null, new[] { TraitIcon }))).ToList();
                yield return withDetails ? Sum("Traits", traits) : new Feeling(LazyText.Get("Traits"), traits.Sum(f => f.Intensity));
            }
            var reputation = other.GeneralOpinion * 0.3f;
            if (reputation != 0f) yield return new Feeling(LazyText.Get("Reputation"), reputation);
        }

        /// <summary>The character's reputation, from -1 to 1.</summary>
        public float GeneralOpinion => Clamp(GetGeneralOpinionHierarchy().Sum(f => f.Intensity));

        public IEnumerable<Feeling> GetGeneralOpinionHierarchy()
        {
            foreach (var trait in TraitList)
                if (TraitReputation.TryGetValue(trait, out float value)) yield return new Feeling(LazyText.Get(trait), value, null, new[] { TraitIcon });
            if (League != null && League.CurrentArchon == this) yield return new Feeling(LazyText.Get("Archon of ", League), 0.15f, null, new[] { PowerIcon });
            else if (IsLeader) yield return new Feeling(LazyText.Get("Leader of ", Faction), 0.1f, null, new[] { PowerIcon });
            if (LastReputationHappinessModifier != 0f) yield return new Feeling(LazyText.Get("Happiness last turn"), LastReputationHappinessModifier);
        }
    }
}
