// Stand-in for the Star Dynasties engine: what a character spends on actions: wealth (starting at 100,
// raised each turn by the income of the house the character heads) and action points (given back each turn).
namespace Telmetra.StarDynasties.Engine.Views
{
    public partial class CharacterView
    {
        internal const int MaxActionPoints = 3;

        public float Wealth { get; internal set; } = 100f;

        public int ActionPoints { get; internal set; } = MaxActionPoints;
    }
}
