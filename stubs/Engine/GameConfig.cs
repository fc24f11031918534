// Stand-in for the Star Dynasties engine: the settings of a new game, as the new-game menus set them.
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Appearance;
using Telmetra.StarDynasties.Engine.Simulation.Roles;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine
{
    public partial class GameConfig
    {
        /// <summary>Each new game another galaxy; a first seed in STARDYNASTIES_SEED makes a run's new games repeatable (the tests).</summary>
        private static readonly Random SeedSource = int.TryParse(Environment.GetEnvironmentVariable("STARDYNASTIES_SEED"), out var first) ? new Random(first) : new Random();

        public int Seed { get; set; } = SeedSource.Next();

        public bool ShowTutorial { get; set; }

        public int AgeOfGalaxyInYears { get; set; }

        public Difficulty Difficulty { get; set; } = Difficulty.Normal;

        public HouseFlag Flag { get; set; }

        public string CharacterName { get; set; }

        public string HouseName { get; set; }

        public string FactionName { get; set; }

        public IPortrait PlayerPortrait { get; set; }

        public HouseRole PlayerSkillStrength { get; set; }

        /// <summary>Called with the star systems of a new map; a map it rejects is built again.</summary>
        public Func<IList<StarSystemView>, bool> ValidateMap { get; set; }

        public readonly List<IStartingTrait> ChosenStartingTraitList = new List<IStartingTrait>();

        /// <summary>Every starting trait; personality traits (the mandatory group) come with their opposites.</summary>
        internal static readonly StartingTrait[] StartingTraits =
        {
            new StartingTrait("Charming", "Easily liked.", 2, false),
            new StartingTrait("Genius", "Learns anything quickly.", 2, false, "Slow"),
            new StartingTrait("Slow", "Learns slowly.", -2, false, "Genius"),
            new StartingTrait("Robust", "Rarely ill.", 1, false, "Frail"),
            new StartingTrait("Frail", "Often ill.", -2, false, "Robust"),
            new StartingTrait("Brave", "Does not shrink from a fight.", 1, true, "Craven"),
            new StartingTrait("Craven", "Avoids a fight where it can.", -1, true, "Brave"),
            new StartingTrait("Kind", "Cares for the suffering of others.", 1, true, "Cruel"),
            new StartingTrait("Cruel", "Enjoys the suffering of others.", -1, true, "Kind"),
            new StartingTrait("Honest", "Says what is true.", 1, true, "Deceitful"),
            new StartingTrait("Deceitful", "Says what helps.", -1, true, "Honest"),
            new StartingTrait("Ambitious", "Wants more than the house holds.", 1, true, "Content"),
            new StartingTrait("Content", "Happy with what the house holds.", -1, true, "Ambitious"),
            new StartingTrait("Greedy", "Never has enough money.", -2, true),
            new StartingTrait("Lazy", "Does as little as it can.", -2, true),
            new StartingTrait("Paranoid", "Trusts no one.", -2, true),
        };

        public static readonly IList<IStartingTrait> StartingTraitList = Array.AsReadOnly<IStartingTrait>(StartingTraits);
    }
}
