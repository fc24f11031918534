// Stand-in for the Star Dynasties engine: how an act is judged morally (a favour, a crime...), by whom
// it is done and how strongly, as actions and updates show it.
using Telmetra.StarDynasties.Engine.Text;
using Telmetra.StarDynasties.Engine.Views;
using Telmetra.StarDynasties.Engine.GameplayComponents;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Simulation.Morality
{
    public enum MoralActType { ThouShalt, ThouShaltNot, Favour, Crime }

    public sealed partial class MoralActOutcomeView
    {
        public static readonly ITextElement ThouShaltElement = new Icon("ThouShalt", "moral_thoushalt", RGBColors.White, LazyText.Get("Did as a ruler should"), null);
        public static readonly ITextElement ThouShaltNotElement = new Icon("ThouShaltNot", "moral_thoushaltnot", RGBColors.White, LazyText.Get("Broke a social taboo"), null);
        public static readonly ITextElement FavourElement = new Icon("Favour", "moral_favour", RGBColors.White, LazyText.Get("Did a favour"), null);
        public static readonly ITextElement CrimeElement = new Icon("Crime", "moral_crime", RGBColors.White, LazyText.Get("Committed a crime"), null);
        public static readonly ITextElement BalanceElement = new Icon("Balance", "moral_balance", RGBColors.White, LazyText.Get("Rights and wrongs cancel out"), null);

        internal MoralActOutcomeView(CharacterView actor, CharacterView target, MoralActType type, int strength)
        {
            Actor = actor;
            Target = target;
            ActType = type;
            InitialStrength = strength;
        }

        public CharacterView Actor { get; }
        internal CharacterView Target { get; }
        public MoralActType ActType { get; }
        /// <summary>Positive when the act is approved of, negative when it is condemned.</summary>
        public int InitialStrength { get; }

        public LazyText Analysis => ActType switch
        {
            MoralActType.Favour => LazyText.Get(Actor, " does a favour to ", Target, " (+", InitialStrength, ")"),
            MoralActType.Crime => LazyText.Get(Actor, " commits a crime against ", Target, " (", InitialStrength, ")"),
            MoralActType.ThouShalt => LazyText.Get(Actor, " acts as a good ruler should (+", InitialStrength, ")"),
            _ => LazyText.Get(Actor, " acts as a ruler should not (", InitialStrength, ")"),
        };
    }
}
