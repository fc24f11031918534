// Stand-in for the Star Dynasties engine: a change of a character's social status (respect gained or lost).
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Simulation.SocialStatus
{
    public sealed partial class SocialStatusEventView
    {
        public static readonly ITextElement StatusEventPositiveElement = new Icon("Respect", "status_positive", RGBColors.White, LazyText.Get("A deed that demonstrates strength"), null);
        public static readonly ITextElement StatusEventNegativeElement = new Icon("Disrespect", "status_negative", RGBColors.White, LazyText.Get("A deed that shows weakness"), null);
        /// <summary>The icons as they are written inside a text.</summary>
        public static readonly ITextElement EmbeddedRespectIcon = new Icon("+", "status_positive", RGBColors.White, null, null);
        public static readonly ITextElement EmbeddedDisrespectIcon = new Icon("-", "status_negative", RGBColors.White, null, null);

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
