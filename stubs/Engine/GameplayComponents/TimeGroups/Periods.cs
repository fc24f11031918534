// Stand-in for the Star Dynasties engine: how often (in turns) the periodic rules of the stand-in apply.
namespace Telmetra.StarDynasties.Engine.GameplayComponents.TimeGroups
{
    internal static class Periods
    {
        /// <summary>A match for the player's heir is sought every this many turns.</summary>
        public const int MarriageSearch = 4;
        /// <summary>A secret gets harder to discover every this many turns.</summary>
        public const int SecretHardening = 2;
        /// <summary>A house is taxed at most once in this many turns.</summary>
        public const int TaxRest = 4;
        /// <summary>A system wins back its losses over this many turns.</summary>
        public const int LossRecovery = 5;
        /// <summary>An illness lasts this many turns.</summary>
        public const int Illness = 4;
    }
}
