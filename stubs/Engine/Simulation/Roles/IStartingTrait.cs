// Stand-in for the Star Dynasties engine: a trait the player may give the starting character.
using System;
using System.Linq;

namespace Telmetra.StarDynasties.Engine.Simulation.Roles
{
    public interface IStartingTrait
    {
        string Title { get; }

        string Description { get; }

        /// <summary>What the trait adds to (or takes from) the starting score.</summary>
        int Score { get; }

        /// <summary>A personality trait: a starting character has one to four of them.</summary>
        bool IsInMandatoryGroup { get; }

        bool IsCompatible(IStartingTrait other);
    }

    internal sealed class StartingTrait : IStartingTrait
    {
        private readonly string[] Excluded;

        public StartingTrait(string title, string description, int score, bool isInMandatoryGroup, params string[] excluded)
        {
            Title = title;
            Description = description;
            Score = score;
            IsInMandatoryGroup = isInMandatoryGroup;
            Excluded = excluded;
        }

        public bool IsInMandatoryGroup { get; }

        public string Title { get; }

        public string Description { get; }

        public int Score { get; }

        public bool IsCompatible(IStartingTrait other) => other != this && IsCompatibleTitle(other.Title);

        /// <summary>Whether a character can have this trait and the named one.</summary>
        public bool IsCompatibleTitle(string title) => !Excluded.Contains(title);
    }
}
