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

        bool IsCompatible(IStartingTrait other);
    }

    internal sealed class StartingTrait : IStartingTrait
    {
        private readonly string[] Excluded;

        public StartingTrait(string title, string description, int score, params string[] excluded)
        {
            Title = title;
            Description = description;
            Score = score;
            Excluded = excluded;
        }

        public string Title { get; }

        public string Description { get; }

        public int Score { get; }

        public bool IsCompatible(IStartingTrait other) => other != this && !Excluded.Contains(other.Title);
    }
}
