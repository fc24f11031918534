// Stand-in for the Star Dynasties engine: a change of a character's social status (respect gained or lost).
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;

namespace Telmetra.StarDynasties.Engine.Simulation.SocialStatus
{
    public sealed partial class SocialStatusEventView
    {
        private readonly string reason;

        internal SocialStatusEventView(CharacterView character, int strength, string reason)
        {
            Character = character;
            Strength = strength;
            this.reason = reason;
        }

        public CharacterView Character { get; }
        /// <summary>Respect (positive) or disrespect (negative), in steps.</summary>
        public int Strength { get; }
        public LazyText Description => LazyText.Get(Strength >= 0 ? "Respected for " : "Disrespected for ", reason);
    }
}
