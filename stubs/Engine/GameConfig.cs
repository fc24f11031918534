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
        private static readonly Random SeedSource = new Random();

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

        internal static readonly StartingTrait[] StartingTraits =
        {
            new StartingTrait("Ambitious", "Wants more than the house holds.", 2, "Content"),
            new StartingTrait("Content", "Happy with what the house holds.", -1, "Ambitious"),
            new StartingTrait("Brave", "Does not shrink from a fight.", 2, "Craven"),
            new StartingTrait("Craven", "Avoids a fight where it can.", -2, "Brave"),
            new StartingTrait("Charming", "Easily liked.", 3),
            new StartingTrait("Cruel", "Enjoys the suffering of others.", -1, "Kind"),
            new StartingTrait("Kind", "Cares for the suffering of others.", 1, "Cruel"),
            new StartingTrait("Genius", "Learns anything quickly.", 4, "Slow"),
            new StartingTrait("Slow", "Learns slowly.", -3, "Genius"),
            new StartingTrait("Robust", "Rarely ill.", 2, "Frail"),
            new StartingTrait("Frail", "Often ill.", -2, "Robust"),
            new StartingTrait("Honest", "Says what is true.", 1, "Deceitful"),
            new StartingTrait("Deceitful", "Says what helps.", 0, "Honest"),
        };

        public static readonly IList<IStartingTrait> StartingTraitList = Array.AsReadOnly<IStartingTrait>(StartingTraits);
    }
}
